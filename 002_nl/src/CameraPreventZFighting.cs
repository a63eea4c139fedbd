using UnityEngine;

/// <summary>
/// Assign this to the camera that renders the scene in 3D mode
/// </summary>
[ExecuteInEditMode]
public class CameraPreventZFighting: MonoBehaviour
{
	#region Methods

	void Start()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		// Sorts transparent objects by depth along the camera's view direction only.
		cam.transparencySortMode = TransparencySortMode.Orthographic;
	}

	#endregion Methods
}
