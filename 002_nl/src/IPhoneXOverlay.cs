using UnityEngine;

/// <summary>
/// Settings of the iPhone X screen overlay; the overlay components copy them every frame.
/// </summary>
public class IPhoneXOverlay : MonoBehaviour
{
	public bool portraitOvelay = true;
	public bool landscapeOverlay = false;

	public bool showFrame = true;
	public Color frameColor = Color.black;

	public bool showSafeArea = true;
	public Color safeColor = new Color(0f, 1f, 0f, 0.3f);

	public bool showDangerArea = true;
	public Color dangerColor = new Color(1f, 0f, 0f, 0.3f);
}
