/*
 * Every frame, also in the editor, copies the overlay manager's danger colour and visibility onto
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IPhoneXOverlayDangerComponent : MonoBehaviour
{
	public IPhoneXOverlay overlayManager;
	public Image imageDisplay;

	void Update()
	{
		imageDisplay.color = overlayManager.dangerColor;
		imageDisplay.enabled = overlayManager.showDangerArea;
	}
}
