/*
 * Every frame, also in edit mode, shows this canvas only while landscapeOverlay is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IPhoneXOverlayLandscapeComponent : MonoBehaviour
{
	public IPhoneXOverlay overlayManager;
	public Canvas canvas;

	void Update()
	{
		canvas.enabled = overlayManager.landscapeOverlay;
	}
}
