/*
 * While the first button is held, grounded, and the shadow object is active, this swaps positions
 * with the shadow, inverts the gravity scale, rotates 180 degrees and flips the collision state.
 * It then reapplies the previous step's velocity and plays the animation and sound. Fast vertical
 * movement allows repeated flips while the button is held. Slow movement allows one flip per press
 * within the first 0.2 seconds of holding. Releasing the button clears m_alreadyFlipped. Velocity
 * is recorded at the end of every step, so a flip uses the motion from before the current step.
 */
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.Game
{
    [RequireComponent(typeof(PlatformerEntityManager))]
    public class Flip : AbstractPlatformerEntity
    {
        [Tooltip("Time between flips")] [SerializeField]
        private float bufferTime = .3f;

        private GameObject shadow;

        [Header("Flip Physics")] [SerializeField]
        private float physicsMultiplier = 1;

        [SerializeField] [Tooltip("Minimal Velocity on Y required to allow holding of button")]
        private float minimalVelocity = 3;

        [Tooltip("Set the layers for when the shadow is on it and the player warps he will be snapped")] [SerializeField]
        private LayerMask shadowCast;

        private bool m_alreadyFlipped;

        private Vector2 lastVelocity;

        public bool canFlip { get { return IsGrounded && shadow.activeSelf; } }

        protected override void Awake()
        {
            base.Awake();

            // The shadow comes from the required manager component. canFlip reads its active
            // state, so it must exist after Awake.
            shadow = GetComponent<PlatformerEntityManager>().Shadow;
        }

        private void FixedUpdate()
        {
            if (inputState.GetButtonValue(inputButtons[0]) && !GameController.Instance.Paused)
            {
                // Conventional up down Flipping
                if (Mathf.Abs(lastVelocity.y) > minimalVelocity)
                {
                    if(canFlip)
                        ActionFlip();
                }

                // Hold to Float Flipping
                else if (!m_alreadyFlipped && canFlip && inputState.GetButtonHoldTime(inputButtons[0]) < 0.2f && !GameController.Instance.Paused)
                {
                    ActionFlip();
                }

                
            }
            else
                m_alreadyFlipped = false;

            lastVelocity = body2D.velocity;
        }

        private void ActionFlip()
        {
            body2D.gravityScale *= -1;

            Vector3 shadowPosition = shadow.transform.position;


            // When a shadowCast collider lies within 0.3 of the shadow, x is snapped to the
            // nearest whole number. For example, 2.5 becomes 3 and -2.5 becomes -3.
            Collider2D firstPossibleShadow = Physics2D.OverlapCircle(shadow.transform.position, 0.3f, shadowCast);
            if (firstPossibleShadow)
            {
                shadowPosition.x = (float)System.Math.Round(shadowPosition.x, System.MidpointRounding.AwayFromZero);
            }
            // This is measured before the swap, and the cast truncates toward zero. For example,
            // 4.7 gives 3, and 0.6 gives -0.4, which becomes 0.
            int distance = (int)(Vector3.Distance(transform.position, shadow.transform.position) - 1);
            // The shadow takes the old position before the transform moves, so the two swap
            // places.
            shadow.transform.position = transform.position;

            transform.position = shadowPosition;

            collisionState.Flip();
            transform.Rotate(0, 0, 180);

            m_alreadyFlipped = true;

            // Because the velocity is restored from before the gravity change, the flip keeps
            // momentum instead of starting from rest.
            body2D.velocity = lastVelocity * physicsMultiplier;
            // The transform needs at least two children.
            CustomAnimations.FlipAnimation( gameObject.transform.GetChild(0).gameObject, distance);
            CustomAnimations.FlipAnimation( gameObject.transform.GetChild(1).gameObject, distance);

            SingletonBehaviour<AudioManager>.Instance.PlayOneShotFlip();
        }

        /// <summary>
        /// Sets an absolute state instead of toggling. The gravity scale becomes exactly -1 or 1,
        /// and the rotation is reset before the optional 180-degree turn.
        /// </summary>
        public void SetFlipped(bool a_isFlipped)
        {
            var multiplier = a_isFlipped ? -1 : 1;
            body2D.gravityScale = multiplier;

            transform.rotation = Quaternion.identity;
            if (a_isFlipped)
                transform.Rotate(0, 0, 180);

            collisionState.SetFlipped(a_isFlipped);

        }
    }
}
