/*
 * Every frame, also in the editor, copies the overlay manager's safe colour and visibility onto
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IPhoneXOverlaySafeComponent : MonoBehaviour
{
	public IPhoneXOverlay overlayManager;
	public Image imageDisplay;

	void Update()
	{
		imageDisplay.color = overlayManager.safeColor;
		imageDisplay.enabled = overlayManager.showSafeArea;
	}
}
