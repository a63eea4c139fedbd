/*
 * Every frame, also in the editor, copies the overlay manager's frame colour and visibility onto
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IPhoneXOverlayFrameComponent : MonoBehaviour
{
	public IPhoneXOverlay overlayManager;
	public Image imageDisplay;

	void Update()
	{
		imageDisplay.color = overlayManager.frameColor;
		imageDisplay.enabled = overlayManager.showFrame;
	}
}
