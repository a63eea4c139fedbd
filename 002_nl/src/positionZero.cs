/*
 * Every frame, pins this object's local position to its parent's origin.
 */
using UnityEngine;

public class positionZero : MonoBehaviour 
{
	public positionZero() {
	
	}

    private void Update()
    {
        if (this.transform.localPosition != Vector3.zero)
            this.transform.localPosition = Vector3.zero;
    }
}
