/*
 * Plays a bounce animation on this mushroom and on its active warp-edge copies at random
 * intervals.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects {
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class Mushroom : MonoBehaviour {
        [Tooltip("These values are in seconds")]
        [SerializeField] private float minAnimationDelay;
        [Tooltip("These values are in seconds")]
        [SerializeField] private float maxAnimationDelay;

        private Animator animator;

        public List<GameObject> warpFakeMushrooms;

        private void Awake() {
            this.animator = GetComponent<Animator>();
            // Invoke calls the method by name, so renaming IdleAnimation breaks the loop. The
            // delay is a random float between the two serialized bounds.
            Invoke("IdleAnimation", Random.Range(minAnimationDelay, maxAnimationDelay));
        }

        private void IdleAnimation() {
            // Only copies whose own active flag is set are triggered.
            var fakeMushrooms = warpFakeMushrooms.FindAll(g => g.activeSelf);
            foreach (var mush in fakeMushrooms) {
                mush.GetComponentInChildren<Animator>().SetTrigger("boing");
            }

            if (this.animator.gameObject.activeSelf) {
                animator.SetTrigger("boing");
            }
            // Each call reschedules itself with a fresh random delay, so the bouncing keeps
            // repeating.
            Invoke("IdleAnimation", Random.Range(minAnimationDelay, maxAnimationDelay));
        }
    }
}
