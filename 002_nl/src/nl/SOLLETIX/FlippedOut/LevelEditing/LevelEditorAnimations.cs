/*
 * Plays LeanTween tweens of scale, alpha and rotation on level editor objects, and lets Cancel
 * undo them. Select, Rotate90 and Rotate180 record each object's scale before their first tween in
 * a shared static dictionary. Cancel stops every tween on the object, restores that scale, fades
 * alpha back to 1 and snaps the z rotation to a 90 or 180 degree step, then drops the entry.
 */
using UnityEngine;
using System.Collections.Generic;
namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    public class LevelEditorAnimations : MonoBehaviour
    {
        private static float RemoveTime = 0.5f;
        private static float AddTime = 0.5f;
        private static float SelectTime = 0.2f;
        private static float SelectRotationAngle = 10f;
        private static float SelectRotationTime = 0.5f;
        private static float RotateTime = 0.25f;
        /// <summary>
        /// Holds each object's scale from before its tweens began; the entry stays until Cancel
        /// removes it.
        /// </summary>
        private static readonly Dictionary<GameObject, Vector3> scaleTracker = new Dictionary<GameObject, Vector3>();

        /// <summary>
        /// Destroy an object with a typical removal animation.
        /// </summary>
        /// <param name="obj">The object to remove</param>
        public static void Remove(GameObject obj)
        {
            LeanTween.scale(obj, 0.8f * obj.transform.localScale, RemoveTime).setEaseOutBounce();
            // Destroy runs only when the fade completes, so the object lingers for RemoveTime, 0.5
            // seconds, after the call.
            LeanTween.alpha(obj, 0f, RemoveTime).setOnComplete(() => Destroy(obj));
        }

        public static void FadeOut(GameObject obj, float alpha = 0.6f)
        {
            LeanTween.alpha(obj, alpha, AddTime);
        }

        public static void FadeIn(GameObject obj, float alpha = 1.0f)
        {
            LeanTween.alpha(obj, alpha, AddTime);
        }

        /// <summary>
        /// Completes an object that is dropped.
        /// </summary>
        /// <param name="obj">The object to animate.</param>
        public static void Add(GameObject obj)
        {
            // A zero-duration alpha tween sets the object to 0.3 at once, so the next alpha tween
            // fades it up from there.
            LeanTween.alpha(obj, 0.3f, 0f);
            LeanTween.scale(obj, obj.transform.localScale, AddTime).setEaseOutBounce();
            LeanTween.alpha(obj, 1f, AddTime);
        }

        /// <summary>
        /// Selects an object.
        /// </summary>
        /// <param name="obj">The object to animate.</param>
        public static void Select(GameObject obj)
        {
            TrackScale(obj);
            // setLoopPingPong(1) grows the object to 1.2 times its scale and back once, taking 2 ×
            // SelectTime = 0.4 seconds, the same length as the alpha tween.
            LeanTween.scale(obj, 1.2f * obj.transform.localScale, SelectTime).setEaseInOutSine().setLoopPingPong(1);
            LeanTween.alpha(obj, 0.5f, 2f * SelectTime);
            LeanTween.rotate(obj, new Vector3(0f, 0f, obj.transform.rotation.eulerAngles.z - SelectRotationAngle), 0f);
            // With no count, the ping-pong wobble loops until Cancel stops it.
            LeanTween.rotate(obj, new Vector3(0f, 0f, obj.transform.rotation.eulerAngles.z + SelectRotationAngle), SelectRotationTime).setLoopPingPong();
        }

        /// <summary>
        /// Rotates an object 90 degrees clockwise.
        /// </summary>
        /// <param name="obj">The object to animate</param>
        public static void Rotate90(GameObject obj)
        {
            TrackScale(obj);
            // Rounding to a multiple of 90 keeps drifted angles on a step, for example z = 92
            // gives round(2 / 90) × 90 = 0.
            LeanTween.rotateZ(obj, Mathf.Round((obj.transform.rotation.eulerAngles.z - 90) / 90f) * 90f, RotateTime);
        }

        public static void Rotate180(GameObject obj)
        {
            TrackScale(obj);
            LeanTween.rotateZ(obj, Mathf.Round((obj.transform.rotation.eulerAngles.z - 180) / 180f) * 180f, RotateTime);
        }

        /// <summary>
        /// Cancels all animations on an object
        /// </summary>
        /// <param name="obj">The object to cancel the animations of.</param>
        public static void Cancel(GameObject obj, bool snapTo180 = false)
        {
            if (!obj) return;
            Vector3 scale = obj.transform.localScale;
            // The scale read above is used only when nothing was tracked for this object.
            LeanTween.cancel(obj);
            if (scaleTracker.ContainsKey(obj))
            {
                scale = scaleTracker[obj];
            }
            LeanTween.scale(obj, scale, 0f);
            LeanTween.alpha(obj, 1f, 0.1f);
            float rotation = obj.transform.rotation.eulerAngles.z ;
            if (snapTo180)
            {
                // For example z = 100 snaps to 180 here, but to 90 in the branch below.
                rotation = Mathf.Round(rotation / 180f) * 180f;
            }
            else{
                rotation = Mathf.Round(rotation / 90f) * 90f;
            }
            LeanTween.rotate(obj, new Vector3(0f, 0f, rotation), 0.1f);
            // Clearing the entry lets the next Select or rotation record a fresh baseline scale.
            scaleTracker.Remove(obj);
        }

        private static void TrackScale (GameObject obj)
        {
            // Only the first call records, so a repeat Select during its grow tween keeps the
            // original scale rather than the enlarged one.
            if (!scaleTracker.ContainsKey(obj))
            {
                scaleTracker.Add(obj, obj.transform.localScale);
            }
        }
    }
}
