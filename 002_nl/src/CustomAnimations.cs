/*
 * Static LeanTween helpers that play short visual effects on scene objects and UI panels:
 * appearing, popping, fading, flipping, collecting and exploding. Several effects animate an
 * Instantiate copy, which destroys itself when its tween completes, so the caller is free to hide
 * or remove the original at once. Zero-duration tweens set a starting alpha, scale or position
 * before the real tween runs. The two panel transitions fade the old RectTransform out and destroy
 * it, while a value tween writes the new panel's alpha on every update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomAnimations : MonoBehaviour
{
    public static void Appear(GameObject go)
    {
        // The y scale is negative: the landing shadows shown with this stand past the ground, so
        // they show the player as it lands there after a flip, upside down.
        Vector3 maxScale = new(1, -1, 1);
        // Zero-length tweens snap the object to invisible and zero size, so the following tweens
        // grow it from nothing over 0.3 seconds.
        LeanTween.alpha(go, 0f, 0f);
        LeanTween.scale(go, Vector3.zero, 0f);
        LeanTween.alpha(go, 1f, 0.3f);
        LeanTween.scale(go, maxScale, .3f).setEaseOutBounce();
    }

    public static void PopAppear(GameObject go)
    {
        Vector3 position = go.transform.position;
        LeanTween.alpha(go, 0f, 0f);
        // Vector3.down is one world unit, so the object starts one unit below its resting place
        // and transparent.
        LeanTween.move(go, go.transform.position + Vector3.down, 0f);

        LeanTween.alpha(go, 1f, .15f);
        // The zero-length move above has already applied, so the target is the position taken
        // before it, not the lowered one.
        LeanTween.move(go, position, .25f).setEaseOutElastic();
    }

    public static void Disappear(GameObject go)
    {
        // A clone plays the exit while the original is left as it is. go must have a parent, or
        // reading parent.parent throws.
        GameObject newGo = Instantiate(go, go.transform.parent);
        newGo.transform.parent = go.transform.parent.parent;
        LeanTween.alpha(newGo, 0f, .3f);
        // The clone shrinks to zero and fades over 0.3 seconds, then destroys itself in the
        // completion callback.
        LeanTween.scale(newGo, Vector3.zero, .3f).setEaseInSine().setOnComplete(() => { Destroy(newGo); });
    }

    public static void FadeTransition(RectTransform oldOne, RectTransform newOne)
    {
        float duration = .2f;
        // The old panel is destroyed once it has fully faded, so callers must not keep using it.
        LeanTween.alpha(oldOne, 0f, duration).setOnComplete(() =>
        {
            Destroy(oldOne.gameObject);
        });

        // The new panel's alpha follows a 0-to-1 value tween and is set instantly on each update.
        LeanTween.value(0f, 1, duration).setOnUpdate((float v) =>
        {
            LeanTween.alpha(newOne, v, 0f);
        });
    }

    public static void MovingFadeTransition(RectTransform oldOne, RectTransform newOne)
    {
        float dist = 50f;
        float duration = .2f;
        // cancelAll stops every running tween in the scene, including tweens on unrelated objects,
        // before these start.
        LeanTween.cancelAll();
        // The new panel is shifted 50 units to the left before it fades in.
        LeanTween.move(newOne.gameObject, newOne.transform.position + Vector3.left * dist, 0f);

        LeanTween.alpha(oldOne, 0f, duration);
        LeanTween.value(0, 1, duration).setOnUpdate((float v) =>
        {
            LeanTween.alpha(newOne, v, 0f);
        });
        LeanTween.move(newOne.gameObject, newOne.transform.position, duration);
        // The old panel drifts 50 units right, and its move lasts 0.02 seconds longer than its
        // fade, so it is destroyed only after it is fully transparent.
        LeanTween.move(oldOne.gameObject, oldOne.transform.position + Vector3.right * dist, duration + .02f).setOnComplete(() => { Destroy(oldOne.gameObject); });
    }


    public static void PopDisappear(GameObject go)
    {
        // GetComponentsInChildren also returns go's own renderer, so every sprite, the root's
        // included, gets its own clone that falls half a unit, fades and shrinks.
        SpriteRenderer[] renders = go.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer render in renders)
        {

            GameObject newGo = Instantiate(render.gameObject, render.transform.parent);
            // Moving each clone under go's grandparent takes it out of go's hierarchy, so hiding
            // or destroying go does not affect the pieces.
            newGo.transform.parent = go.transform.parent.parent;
            LeanTween.alpha(newGo, 0f, .29f);
            LeanTween.move(newGo, newGo.transform.position + (Vector3.down / 2), .29f);
            // The scale tween runs 0.01 seconds longer than alpha and move, so each clone is
            // destroyed only after it has faded and finished falling.
            LeanTween.scale(newGo, Vector3.zero, .3f).setOnComplete(() => { Destroy(newGo); });
        }
    }

    public static void FlipAnimation(GameObject go, int distance)
    {
        // Non-positive distances play nothing, and a call while go is still tweening is ignored,
        // so ping-pong tweens never stack.
        if (distance <= 0) return;
        if (LeanTween.isTweening(go)) return;
        // Distances above 3 count as 3, so multiplier is at most 1 + 0.24 * 3 = 1.72 and the hop
        // at most 0.01 + 0.03 * 3 = 0.1.
        distance = Mathf.Clamp(distance, 1, 3);

        // Example: distance 2 gives multiplier 1.48, so width is divided by 1.48 and height
        // multiplied by it, which leaves the product of x and y scale unchanged.
        float multiplier = 1 + 0.24f * distance;
        Vector3 newScale = go.transform.localScale;
        newScale.x = newScale.x / multiplier;
        newScale.y = newScale.y * multiplier;

        // Without a parent, go's own rotation decides.
        if ((go.transform.parent ? go.transform.parent.rotation.eulerAngles.z != 180f : false) || go.transform.rotation.eulerAngles.z != 180f)
        {
            // The hop is negative only when go's z is 180 and its parent is absent or also at 180.
            // moveLocalY targets an absolute local y, and the single ping-pong returns it to where
            // it started.
            LeanTween.moveLocalY(go, 0.01f + 0.03f * distance, .15f).setLoopPingPong(1);
        }
        else
        {
            LeanTween.moveLocalY(go, -(0.01f + 0.03f * distance), .15f).setLoopPingPong(1);
        }

        // Scale and hop each take 0.15 seconds out and 0.15 seconds back, so the flip lasts 0.3
        // seconds and ends at the original scale.
        LeanTween.scale(go, newScale, .15f).setLoopPingPong(1);
    }
    public static void CollectAnimation(GameObject go)
    {
        // The unparented clone loses its AbstractCollectible component and moves to layer 15. Over
        // 0.4 seconds it then doubles in size, fades and turns half a turn, and destroys itself at
        // the end.
        GameObject newGo = Instantiate(go);
        Destroy(newGo.GetComponent<nl.SOLLETIX.FlippedOut.LevelObjects.AbstractCollectible>());
        newGo.layer = 15;
        LeanTween.alpha(newGo, 0f, .4f);
        LeanTween.scale(newGo, newGo.transform.localScale * 2, .4f).setEaseOutSine().setOnComplete(() => { Destroy(newGo); });
        LeanTween.rotate(newGo, go.transform.eulerAngles + new Vector3(0, 0, 180), .4f);

    }

    public static void CollectCheckpoint(GameObject go)
    {
        Vector3 scale = new Vector3(.1f, 1, 1);
        // Two ping-pong loops squeeze the width to 0.1 and back twice. The target also sets y and
        // z to 1.
        LeanTween.scale(go, scale, 0.15f).setLoopPingPong(2);
        nl.SOLLETIX.Utils.Behaviours.SingletonBehaviour<AudioManager>.Instance.PlayOneShotCheckPoint();
    }

    public static void PopExplode(GameObject target, float time, GameObject popAfter = null, LeanTweenType ease = LeanTweenType.easeShake, float delay = 0f)
    {

        // Both tweens share the delay, so the growth to 1.5 times the scale and the fade start
        // together.
        LeanTween.scale(target, target.transform.localScale * 1.5f, time).setEase(ease).setDelay(delay);
        // After the fade, popAfter starts its own pop, delayed by half of time, and the target's
        // collider is switched off so it stops colliding.
        LeanTween.alpha(target, 0f, time).setOnComplete(() =>
        {
            if (popAfter != null)
            {
                Pop(popAfter, time, (time / 2));
            }

            // Unity's overloaded null check lets a target destroyed during the delay skip this
            // step.
            if (target != null && target.GetComponent<Collider2D>())
            {

                target.GetComponent<Collider2D>().enabled = false;
            }
        }).setDelay(delay);
    }

    public static void Pop(GameObject target, float time, float delay)
    {
        // The starting scale is kept so it can be put back once the object is hidden.
        Vector3 scale = target.transform.localScale;
        LeanTween.scale(target, Vector2.one * 0.6f, time);
        // Only the fade waits for the delay; the shrink to 0.6 starts at once.
        LeanTween.alpha(target, 0f, time).setDelay(delay).setOnComplete(() =>
        {

            // After fading, every sprite's alpha goes back to 1 and the scale is restored before
            // deactivation, so the object looks normal if it is activated again.
            List<SpriteRenderer> renderers = new();
            SpriteRenderer soleRenderer = target.GetComponent<SpriteRenderer>();

            if (soleRenderer)
            {
                renderers.Add(soleRenderer);
            }

            renderers.AddRange(target.GetComponentsInChildren<SpriteRenderer>());

            foreach (SpriteRenderer renderer in renderers)
            {
                Color color = renderer.color;
                color.a = 1;
                renderer.color = color;
            }
            target.transform.localScale = scale;
            target.SetActive(false);
        });
    }
}
