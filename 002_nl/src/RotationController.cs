using UnityEngine;

public class RotationController : MonoBehaviour
{
	public float speed = 1;

	void Update()
	{
		if (Input.GetAxis("Horizontal") != 0)
		{
			Vector3 toChange = transform.eulerAngles;

			// rotate around the Y axis with the horizontal input
			toChange.y += Input.GetAxis("Horizontal") * speed;
			// Each frame adds axis times speed, with no deltaTime scaling.
			transform.eulerAngles = toChange;
		}
	}
}
