/*
 * Mirrors the player's flip state onto a warp shadow and moves its second child, a fake shadow
 * sprite, when the shadow ends up upside down on a level edge. The player calls SetFlip to match
 * scale and z rotation. It calls SetDistance to store the warp distance and decide whether the
 * fake shadow must be hidden. RectifyFakeShadow then reads the flag and distance left by
 * SetDistance and repositions the sprite. Children 0 and 1 must exist, and child 1 must carry a
 * SpriteRenderer.
 */
using UnityEngine;

namespace Assets.Flipped_Out.Scripts.UI
{
    public class WarpShadow : MonoBehaviour
    {
        /// <summary>
        /// Set by SetDistance. It is halved with integer division for the flip animation (7 gives
        /// 3) and used whole as the vertical offset in RectifyFakeShadow.
        /// </summary>
        private int distance;

        private bool isShadowUpsideDownOnLevelEdge;

        // Flag that determines is player is currently upside down or not. Used to make sure fake shadow is on the correct side.
        private bool isPlayerUpsideDown;

        private SpriteRenderer shadowRenderer;

        private void Awake()
        {
            shadowRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
        }

        // To be called from the player.
        // Used to flip the warp shadow with the player.
        public void SetFlip(bool flipX, bool flipY)
        {
            // Used to flip the shadow around the X axis.
            Vector3 scale = transform.localScale;
            // Only the sign of x changes, so any magnitude set in the editor is kept.
            scale.x = flipX ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
            transform.localScale = scale;

            // `>` binds tighter than `^`, so the test below is flipY XOR "currently rotated". It
            // is true only when the requested vertical flip differs from the present one, and only
            // then are the children animated; a z of 0.0002 counts as unrotated because it is
            // under 0.1.
            Vector3 rotation = transform.rotation.eulerAngles;

            // Used to flip the shadow around the Y axis.
            // If statement used for special case of when warp edge is a right edge.
            if (flipY ^ Mathf.Abs(rotation.z) > 0.1)
            {
                rotation.z = flipY ? 180 : 0.0002f;

                Quaternion newRotation = transform.rotation;
                newRotation.eulerAngles = rotation;
                transform.rotation = newRotation;

                // Flip player fake shadow to match flip of the shadow.
                CustomAnimations.FlipAnimation(transform.GetChild(0).gameObject, distance / 2);
                CustomAnimations.FlipAnimation(transform.GetChild(1).gameObject, distance / 2);
            }
            else
            {
                // Setting the rotation to 0.00002f in stead of 0 is necessary due to a bug with the localScale property bug.
                rotation.z = flipY ? 180 : 0.00002f;

                // The requested flip already matches, so the rotation is only rewritten, with no
                // animation.
                Quaternion newRotation = transform.rotation;
                newRotation.eulerAngles = rotation;
                transform.rotation = newRotation;
            }
        }

        // Used to set distance and checking for cases of shadow flipping on level edges.
        public void SetDistance(int distance, float Yindicator, float playerRotation)
        {
            this.distance = distance;

            // True when the sign of Yindicator and "not rotated" agree, for example Yindicator 1
            // with z 0, or Yindicator -1 with z 180. In that case the fake shadow renderer stays
            // hidden until RectifyFakeShadow runs.
            isShadowUpsideDownOnLevelEdge = !((Yindicator > 0) ^ (Mathf.Abs(transform.rotation.eulerAngles.z) < 0.1));
            // Compared against 180, so a rotation of 90 counts as upside down and 270 does not.
            isPlayerUpsideDown = playerRotation < 180;

            shadowRenderer.enabled = !isShadowUpsideDownOnLevelEdge;
        }

        // Used to rectify fake shadow in cases of it being upside down on level edge.
        public bool RectifyFakeShadow(float tileSize)
        {
            if (isShadowUpsideDownOnLevelEdge)
            {
                shadowRenderer.enabled = true;

                // Example: distance 3 and tileSize 1 put the sprite 4 units above the shadow when
                // isPlayerUpsideDown, and 4 below otherwise; x and z follow the shadow.
                transform.GetChild(1).transform.position = new Vector3(transform.position.x, transform.position.y + (isPlayerUpsideDown ? distance + tileSize : -distance - tileSize), transform.position.z);

                // Returns true only when a correction was applied; false leaves the renderer and
                // position as SetDistance left them.
                return true;
            }

            return false;
        }
    }
}
