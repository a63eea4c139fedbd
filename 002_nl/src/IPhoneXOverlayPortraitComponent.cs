/*
 * Every frame, also in edit mode, shows this canvas only while portraitOvelay is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IPhoneXOverlayPortraitComponent : MonoBehaviour
{
	public IPhoneXOverlay overlayManager;
	public Canvas canvas;

	void Update()
	{
		canvas.enabled = overlayManager.portraitOvelay;
	}
}
