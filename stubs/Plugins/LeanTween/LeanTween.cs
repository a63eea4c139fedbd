// Stand-in for the LeanTween plug-in's LeanTween class (plain C#, no Unity): the tween calls the
// project makes. Tweens run on the frame loop through a hidden updater object:
// - each frame a tween advances by Time.deltaTime (Time.unscaledDeltaTime with setIgnoreTimeScale(true));
// - once its delay has passed it reads its start value, then moves from it to the target with its ease
//   and ends exactly on the target after ceil(time / frame) frames, calling onUpdate each frame and
//   onComplete once at the end (ping-pong loops end back on the start value);
// - a zero-time tween puts its end value on the target at once, when it is created; its onComplete
//   (chained after the call) fires on the next frame;
// - cancel drops tweens without completing them; tweens whose object was destroyed are dropped;
// - after Engine.Reset (which destroys the updater) the old tweens are forgotten.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    static LeanTweenUpdater s_updater;

    /// <summary>Sets how many tweens may run at once; the stand-in has no limit.</summary>
    public static void init(int maxSimultaneousTweens) { Forget(); }

    // ---- queries and cancelling ----
    public static bool isTweening()
    {
        Forget();
        foreach (var t in s_tweens) if (!t.dead) return true;
        return false;
    }
    public static bool isTweening(GameObject gameObject)
    {
        Forget();
        if (ReferenceEquals(gameObject, null)) return false;
        foreach (var t in s_tweens) if (!t.dead && ReferenceEquals(t.target, gameObject)) return true;
        return false;
    }
    public static bool isTweening(RectTransform rect)
    {
        return !ReferenceEquals(rect, null) && !ReferenceEquals(rect.gameObject, null) && isTweening(rect.gameObject);
    }

    public static void cancel(GameObject gameObject)
    {
        Forget();
        if (ReferenceEquals(gameObject, null)) return;
        foreach (var t in s_tweens) if (ReferenceEquals(t.target, gameObject)) t.dead = true;
        s_tweens.RemoveAll(t => t.dead);
    }
    public static void cancel(RectTransform rect)
    {
        if (!ReferenceEquals(rect, null) && !ReferenceEquals(rect.gameObject, null)) cancel(rect.gameObject);
    }
    public static void cancelAll()
    {
        foreach (var t in s_tweens) t.dead = true;
        s_tweens.Clear();
    }

    // ---- alpha and colour ----
    /// <summary>Fades the alpha of the object's SpriteRenderers and UI Graphics (and its children's, unless setRecursive(false)).</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Alpha, gameObject, time) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Fades the alpha of the UI Graphics (and SpriteRenderers) on rect's object (and its children's, unless setRecursive(false)).</summary>
    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Alpha, GameObjectOf(rect), time) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Fades the alpha of the UI Texts on rect's object (and its children's, unless setRecursive(false)).</summary>
    public static LTDescr textAlpha(RectTransform rect, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.TextAlpha, GameObjectOf(rect), time) { to = new Vector3(to, 0, 0) });
    }
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Color, gameObject, time) { toColor = to });
    }
    public static LTDescr color(RectTransform rect, Color to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Color, GameObjectOf(rect), time) { toColor = to });
    }

    // ---- transform ----
    /// <summary>Tweens localScale.</summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Scale, gameObject, time) { to = to });
    }
    public static LTDescr scale(RectTransform rect, Vector3 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Scale, GameObjectOf(rect), time) { to = to });
    }
    /// <summary>Tweens the world position.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Move, gameObject, time) { to = to });
    }
    /// <summary>Tweens the world position's x and y; z stays.</summary>
    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Move, gameObject, time) { to = new Vector3(to.x, to.y, 0f), keepZ = true });
    }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.MoveLocal, gameObject, time) { to = to });
    }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.MoveLocalY, gameObject, time) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Tweens anchoredPosition.x.</summary>
    public static LTDescr moveX(RectTransform rect, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.AnchoredX, GameObjectOf(rect), time, rect) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Tweens anchoredPosition.y.</summary>
    public static LTDescr moveY(RectTransform rect, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.AnchoredY, GameObjectOf(rect), time, rect) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Tweens the world eulerAngles, each angle the short way round from where it is.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Rotate, gameObject, time) { to = to });
    }
    /// <summary>Tweens the world eulerAngles.z, the short way round from where it is.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.RotateZ, gameObject, time) { to = new Vector3(to, 0, 0) });
    }
    /// <summary>Turns the object by add degrees about a local axis (from its rotation when the tween starts).</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.RotateAroundLocal, gameObject, time) { to = new Vector3(add, 0, 0), axis = axis });
    }
    public static LTDescr rotateAroundLocal(RectTransform rect, Vector3 axis, float add, float time)
    {
        return rotateAroundLocal(GameObjectOf(rect), axis, add, time);
    }
    /// <summary>Moves the world position along a Catmull-Rom spline whose first and last points are control points.</summary>
    public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Spline, gameObject, time) { spline = new LTSpline(to) });
    }

    // ---- values ----
    /// <summary>Tweens a number from one value to another; setOnUpdate receives it.</summary>
    public static LTDescr value(float from, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Value, null, time) { from = new Vector3(from, 0, 0), to = new Vector3(to, 0, 0) }, false);
    }
    /// <summary>Tweens a number tied to an object (dropped when it is destroyed), calling callOnUpdate with it.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Push(new LTDescr(LTDescr.Kind.Value, gameObject, time) { from = new Vector3(from, 0, 0), to = new Vector3(to, 0, 0), onUpdate = callOnUpdate });
    }

    // ---- machinery ----
    static GameObject GameObjectOf(RectTransform rect)
    {
        return ReferenceEquals(rect, null) ? null : rect.gameObject;
    }

    static LTDescr Push(LTDescr d, bool needsTarget = true)
    {
        if (needsTarget && ReferenceEquals(d.target, null))
        {
            Debug.LogError("LeanTween: the object to tween is null (" + d.kind + ")");
            d.dead = true;
            return d;
        }
        if (d.TargetGone) { d.dead = true; return d; }
        EnsureUpdater();
        s_tweens.Add(d);
        if (d.time <= 0f)
        {
            try { d.ApplyEnd(); d.appliedAtOnce = true; }
            catch (Exception ex) { Debug.LogException(ex); d.dead = true; }
        }
        return d;
    }

    /// <summary>Forgets the tweens of a world that Engine.Reset destroyed (the updater went with it).</summary>
    static void Forget()
    {
        if (!s_updater && s_tweens.Count > 0)
        {
            foreach (var t in s_tweens) t.dead = true;
            s_tweens.Clear();
        }
    }

    static void EnsureUpdater()
    {
        if (s_updater) return;
        Forget();
        var go = new GameObject("~LeanTween");
        go.hideFlags = HideFlags.HideAndDontSave;
        UnityEngine.Object.DontDestroyOnLoad(go);
        s_updater = go.AddComponent<LeanTweenUpdater>();
    }

    /// <summary>One frame for every tween (the updater's Update).</summary>
    internal static void Tick(LeanTweenUpdater updater)
    {
        if (!ReferenceEquals(updater, s_updater)) return;   // a stray updater left from an old world
        if (s_tweens.Count == 0) return;
        LTDescr[] tweens = s_tweens.ToArray();
        const float eps = 1e-5f;

        // advance the clocks; tweens whose delay just ended read their start values before any
        // tween of this frame writes, so tweens started together start from the same values
        var starting = new List<LTDescr>();
        foreach (var t in tweens)
        {
            if (t.dead) continue;
            if (t.TargetGone) { t.dead = true; continue; }
            t.passed += t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (!t.started && t.passed >= t.delay - eps && !(t.appliedAtOnce && t.delay <= 0f)) starting.Add(t);
        }
        foreach (var t in starting)
        {
            try { t.Begin(); }
            catch (Exception ex) { Debug.LogException(ex); t.dead = true; }
        }

        foreach (var t in tweens)
        {
            if (t.dead) continue;
            bool finished;
            try
            {
                if (t.time <= 0f)
                {
                    if (t.passed < t.delay - eps) continue;
                    if (!t.appliedAtOnce || t.delay > 0f) t.ApplyEnd();
                    else if (t.kind == LTDescr.Kind.Value) t.ApplyEnd();
                    finished = true;
                }
                else
                {
                    if (!t.started) continue;
                    finished = t.Step(Math.Max(0f, t.passed - t.delay));
                }
                t.onUpdate?.Invoke(t.UpdateArgument);
            }
            catch (Exception ex) { Debug.LogException(ex); t.dead = true; continue; }
            if (!finished || t.dead) continue;
            t.dead = true;
            try { t.onComplete?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
        s_tweens.RemoveAll(t => t.dead);
    }
}

/// <summary>The hidden object's script that runs the tweens each frame.</summary>
internal sealed class LeanTweenUpdater : MonoBehaviour
{
    void Update() { LeanTween.Tick(this); }
}
