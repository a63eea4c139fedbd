/*
 * Steps this object 45 degrees clockwise every 0.05 seconds, making a full turn in about 0.4
 * seconds.
 */
namespace nl.SOLLETIX.FlippedOut.UI.Loading {
	using UnityEngine;

	public class LoadingIcon : MonoBehaviour {
		private float currentTime;
		private float angle = -45;
		private float rotateDelay = .05f;

        private void Update() {
            this.currentTime -= Time.deltaTime;
            // The timer starts at zero, so the first frame rotates at once.
            if (this.currentTime <= 0) {
                transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, this.angle));
                this.currentTime = this.rotateDelay;
            }
        }
	}
}
