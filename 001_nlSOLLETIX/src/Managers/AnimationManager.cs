using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// A singleton responsible for interaction with the LeanTween Package.
    /// </summary>
    public class AnimationManager : SingletonBehaviour<AnimationManager>
    {
        /// <summary>
        /// Check if the Rect Transform is being animated or not
        /// </summary>
        /// <param name="rTrans"></param>
        /// <param name="checkParents"></param>
        /// <returns></returns>
        public static bool IsAnimated(RectTransform rTrans, bool checkParents = false)
        {
            // With checkParents false only this RectTransform is checked. With it true the walk
            // goes up through every parent that also has a RectTransform and stops at the first
            // one being tweened by LeanTween, or at the first parent without a RectTransform.
            if (!checkParents)
            {
                return LeanTween.isTweening(rTrans);
            }

            if (LeanTween.isTweening(rTrans))
            {
                return true;
            }

            //Check if the parent also has a rect transform
            return rTrans.parent != null && rTrans.parent.GetComponent<RectTransform>() != null && IsAnimated((RectTransform)rTrans.parent, true);
        }

        /// <summary>
        /// Cancels an animation on a RectTransform
        /// </summary>
        /// <param name="rTrans">The RectTransform</param>
        public static void CancelAnimation(RectTransform rTrans)
        {
            // This cancels every LeanTween tween on this RectTransform, not only the most recent
            // one.
            LeanTween.cancel(rTrans);
        }

        /// <summary>
        /// Moves a Rect Transform to a X Position
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="to">The moving to value</param>
        /// <param name="time">The animation time</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The animation delay</param>
        public static void MoveToX(RectTransform rTrans, float to, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            // This is an absolute move. The target "to" replaces the current X instead of being
            // added to it.
            LeanTween.moveX(rTrans, to, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Moves a Rect Transform to a Y Position
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="to">The moving to value</param>
        /// <param name="time">The animation time</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The animation delay</param>
        public static void MoveToY(RectTransform rTrans, float to, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            LeanTween.moveY(rTrans, to, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Moves a Rect Transform X Position
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="to">The moving to value</param>
        /// <param name="time">The animation time</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The animation delay</param>
        public static void MoveX(RectTransform rTrans, float to, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            // This is a relative move: the offset is added to the current anchored X. For example,
            // x = 100 and to = 50 ends at 150. Calling it again before the first tween ends adds
            // to the partly moved position.
            LeanTween.moveX(rTrans, rTrans.anchoredPosition.x + to, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Moves a Rect Transform Y Position
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="to">The moving to value</param>
        /// <param name="time">The animation time</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The animation delay</param>
        public static void MoveY(RectTransform rTrans, float to, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            // This is a relative move on Y, the same as MoveX. For example, y = -20 and to = 40
            // ends at 20.
            LeanTween.moveY(rTrans, rTrans.anchoredPosition.y + to, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Rotates a Rect Transform
        /// </summary>
        /// <param name="rTrans">The Rect Transform to animate</param>
        /// <param name="angle">The target angle</param>
        /// <param name="time">The time in seconds the animation lasts</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>
        /// <param name="axis">The axis to rotate around</param>
        public static void Rotate(RectTransform rTrans, float angle, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0, Vector3? axis = null)
        {
            if (!axis.HasValue)
            {
                // The default axis is the transform's forward vector, so a UI element rotates in
                // its own screen plane.
                axis = rTrans.forward;
            }

            LeanTween.rotateAroundLocal(rTrans, axis.Value, angle, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Rotates a Rect Transform around a point
        /// </summary>
        /// <param name="rTrans">The Rect Transform to animate</param>
        /// <param name="rotationCenter">The point to rotate around</param>
        /// <param name="angle">The target angle</param>
        /// <param name="time">The time in seconds the animation lasts</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>
        /// <param name="axis">The axis to rotate around</param>
        public static void RotateAround(RectTransform rTrans, Vector3 rotationCenter, float angle, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0, Vector3? axis = null)
        {
            // A temporary parent is placed at the rotation centre. Rotating that parent swings
            // rTrans around the point, because rotating rTrans itself would only turn it about its
            // own pivot.
            GameObject center = new GameObject("rotationCenter", typeof(RectTransform));
            // The centre shares rTrans's parent, so rotationCenter is a local position in the same
            // space as rTrans.
            center.transform.SetParent(rTrans.parent);
            center.transform.GetComponent<RectTransform>().localPosition = rotationCenter;

            // Reparenting must come before the tween starts. Otherwise the centre rotates without
            // carrying rTrans along.
            rTrans.SetParent(center.transform);

            if (!axis.HasValue)
            {
                axis = rTrans.forward;
            }

            // The completion callback puts rTrans back under its old parent and destroys the
            // helper. If this tween is cancelled, that never happens and the helper object stays
            // in the hierarchy.
            LeanTween.rotateAroundLocal(center, axis.Value, angle, time).setEase(easeType).setDelay(delay).setOnComplete(() => EndRotateAround(rTrans, center));
        }

        /// <summary>
        /// Called after the rotation around a point is finished
        /// </summary>
        /// <param name="rTrans"></param>
        /// <param name="rotationCenter"></param>
        private static void EndRotateAround(RectTransform rTrans, GameObject rotationCenter)
        {
            // The helper's parent is the original parent of rTrans, so this restores the old
            // hierarchy. Any rotation rTrans picked up stays on it.
            rTrans.SetParent(rotationCenter.transform.parent);
            Destroy(rotationCenter);
        }

        /// <summary>
        /// Fades a Rect Transform
        /// </summary>
        /// <param name="rTrans">The Rect Transform to animate</param>
        /// <param name="alpha">The target alpha</param>
        /// <param name="time">The time in seconds the animation lasts</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>
        public static void Fade(RectTransform rTrans, float alpha, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            // This requires an Image component on rTrans. Only the alpha channel changes, and the
            // RGB values are kept from the current colour.
            Color alphaColor = rTrans.GetComponent<Image>().color;
            alphaColor.a = alpha;
            LeanTween.color(rTrans, alphaColor, time).setEase(easeType).setDelay(delay);
            // A second tween fades text alpha too, so an element with both an image and text fades
            // together.
            LeanTween.textAlpha(rTrans, alpha, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Changes a Rect Transform their color
        /// </summary>
        /// <param name="rTrans">The Rect Transform to animate</param>
        /// <param name="color">The to color</param>
        /// <param name="time">The time in seconds the animation lasts</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>
        public static void ColorSwap(RectTransform rTrans, Color color, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            LeanTween.color(rTrans, color, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Rescales a Rect Transform
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="scale">The target scale</param>
        /// <param name="time">The time in seconds the animation lasts</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>
        public static void Rescale(RectTransform rTrans, Vector2 scale, float time, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            LeanTween.scale(rTrans, scale, time).setEase(easeType).setDelay(delay);
        }

        /// <summary>
        /// Pulses (Scales up and back) a RectTransform
        /// </summary>
        /// <param name="rTrans">The RectTransform to animate</param>
        /// <param name="scale">The target scale</param>
        /// <param name="time">The time in seconds one animation lasts</param>
        /// <param name="loops">The amount of pings</param>
        /// <param name="easeType">The ease type to animate with (Default Linear)</param>
        /// <param name="delay">The delay in seconds for the animation to start</param>

        public static void Pulse(RectTransform rTrans, Vector2 scale, float time, int loops, LeanTweenType easeType = LeanTweenType.linear, float delay = 0)
        {
            // Each ping-pong loop scales to the target and back, and loops sets how many of those
            // round trips run. The time value applies to each half-trip.
            LeanTween.scale(rTrans, scale, time).setLoopPingPong(loops).setEase(easeType).setDelay(delay);
        }
    }
}
