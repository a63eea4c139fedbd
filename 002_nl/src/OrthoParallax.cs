using UnityEngine;

public class OrthoParallax : MonoBehaviour
{
	#region Fields (Serializable)

	/// <summary>
	/// A layer of backgrounds that move together
	/// </summary>
	[System.Serializable]
	public struct BGLayer
	{
		public GameObject[] bgs;

		/// <summary>
		/// this value is clamped between -1 and 1
		/// </summary>
		[Range(-1f, 1f)] public float speedOverCam;
	}

	public BGLayer[] BGLayers;

	#endregion Fields (Serializable)

	#region Fields

	/// <summary>
	/// Holds the camera on this object
	/// </summary>
	private Camera cam;

	#endregion Fields

	#region Methods

	/// <summary>
	/// Caches the camera.
	/// </summary>
	private void Start()
	{
		cam = GetComponent<Camera>();
	}

	/// <summary>
	/// Moves each background layer horizontally relative to the camera's horizontal velocity.
	/// </summary>
	private void Update()
	{
		//i called X speed so the Y axis wont  count
		float camSpeedX = cam.velocity.x;

		// The camera's velocity comes from its movement between frames, so a still camera leaves
		// every layer untouched.
		if (camSpeedX != 0)
		{
			for (int i = 0; i < BGLayers.Length; i++)
			{
				BGLayer layer = BGLayers[i];
				// speedOverCam 0.5 with the camera at 4 units/s moves the layer 2 units/s the same
				// way. Negative values move it the opposite way.
				float moveSpeed = camSpeedX * layer.speedOverCam;

				foreach (GameObject bg in layer.bgs)
				{
					float pointZ = bg.transform.position.z;
					float pointY = bg.transform.position.y;
					float pointX = bg.transform.position.x;

					//LETS MAKE THIS MAGIC HAPPEN
					pointX += moveSpeed * Time.deltaTime;

					//and put it back where we found it
					Vector3 point = new Vector3(pointX, pointY, pointZ);
					// Only X changes; Y and Z are written back as read.
					bg.transform.position = point;
				}
			}
		}
	}

	#endregion Methods
}
