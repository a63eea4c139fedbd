// Stand-in for the LeanTween plug-in's LTDescr (plain C#, no Unity): one tween and the chained
// settings the project calls (ease, delay, ping-pong loops, onUpdate, onComplete, ignoreTimeScale,
// recursive). The LeanTween class runs it; see LeanTween.cs for the timing rules.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum Kind { Alpha, TextAlpha, Color, Scale, Move, MoveLocal, MoveLocalY, AnchoredX, AnchoredY, Rotate, RotateZ, RotateAroundLocal, Value, Spline }

    internal readonly Kind kind;
    internal readonly GameObject target;      // null for a value tween without an object
    internal readonly RectTransform rect;     // for the anchored moves
    internal readonly float time;
    internal Vector3 from, to;                // float tweens use x
    internal Color toColor;
    internal bool keepZ;                      // move(GameObject, Vector2): z stays where it was
    internal Vector3 axis;
    internal LTSpline spline;

    internal LeanTweenType ease = LeanTweenType.linear;
    internal float delay;
    internal float passed;                    // seconds since creation (scaled or unscaled)
    internal int pingPong;                    // 0 = none, -1 = endless, n = round trips
    internal bool ignoreTimeScale;
    internal bool recursive = true;
    internal Action onComplete;
    internal Action<float> onUpdate;

    internal bool started, dead, appliedAtOnce;
    Quaternion m_fromRotation;
    List<KeyValuePair<Component, Color>> m_colorTargets;

    internal LTDescr(Kind kind, GameObject target, float time, RectTransform rect = null)
    {
        this.kind = kind;
        this.target = target;
        this.rect = rect;
        this.time = time;
    }

    // ---- chained settings ----
    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseInSine() { return setEase(LeanTweenType.easeInSine); }
    public LTDescr setEaseOutSine() { return setEase(LeanTweenType.easeOutSine); }
    public LTDescr setEaseInOutSine() { return setEase(LeanTweenType.easeInOutSine); }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setEaseOutBounce() { return setEase(LeanTweenType.easeOutBounce); }
    public LTDescr setEaseOutElastic() { return setEase(LeanTweenType.easeOutElastic); }

    /// <summary>Waits this many seconds before starting; the start value is read when it starts.</summary>
    public LTDescr setDelay(float delay) { if (!started) this.delay = Math.Max(0f, delay); return this; }

    /// <summary>Goes to the target and back for ever (until cancelled); onComplete never fires.</summary>
    public LTDescr setLoopPingPong() { pingPong = -1; return this; }
    /// <summary>Goes to the target and back <paramref name="loops"/> times, each way taking the tween's time,
    /// then ends at the start value. loops of 0 or less loop for ever.</summary>
    public LTDescr setLoopPingPong(int loops) { pingPong = loops > 0 ? loops : -1; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    /// <summary>Called every frame while running: a value tween passes its value, any other tween its eased ratio.</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    /// <summary>Whether alpha and colour tweens also reach the children's renderers (default true).</summary>
    public LTDescr setRecursive(bool useRecursion) { recursive = useRecursion; return this; }

    // ---- running (called by LeanTween) ----
    internal bool TargetGone { get { return !ReferenceEquals(target, null) && !target; } }

    /// <summary>Reads the start value, as the tween starts (after its delay).</summary>
    internal void Begin()
    {
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Alpha:
            case Kind.TextAlpha:
            case Kind.Color:
                m_colorTargets = new List<KeyValuePair<Component, Color>>();
                foreach (var c in ColorComponents()) m_colorTargets.Add(new KeyValuePair<Component, Color>(c, GetColor(c)));
                break;
            case Kind.Scale: from = t.localScale; break;
            case Kind.Move: from = t.position; if (keepZ) to.z = from.z; break;
            case Kind.MoveLocal: from = t.localPosition; break;
            case Kind.MoveLocalY: from.x = t.localPosition.y; break;
            case Kind.AnchoredX: from.x = rect.anchoredPosition.x; break;
            case Kind.AnchoredY: from.x = rect.anchoredPosition.y; break;
            case Kind.Rotate:
                from = t.eulerAngles;
                from = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
                break;
            case Kind.RotateZ: from.x = Closest(t.eulerAngles.z, to.x); break;
            case Kind.RotateAroundLocal: m_fromRotation = t.localRotation; break;
        }
        started = true;
    }

    /// <summary>Puts the end value straight on the target (a zero-time tween).</summary>
    internal void ApplyEnd()
    {
        if (!started)
        {
            // nothing was read yet: the end value needs only the targets, not the start
            if (kind == Kind.Alpha || kind == Kind.TextAlpha || kind == Kind.Color) Begin();
            else if (kind == Kind.Move && keepZ) to.z = target.transform.position.z;
            else if (kind == Kind.RotateAroundLocal) m_fromRotation = target.transform.localRotation;
            started = false;
        }
        Apply(1f, true);
    }

    /// <summary>Advances to the given active time; true once the tween has ended.</summary>
    internal bool Step(float active)
    {
        const float eps = 1e-4f;
        float halves = active / time;
        if (pingPong == 0)
        {
            bool done = halves >= 1f - eps;
            Apply(done ? 1f : LeanTweenEasing.Evaluate(ease, halves), done);
            return done;
        }
        if (pingPong > 0 && halves >= 2 * pingPong - eps)
        {
            Apply(0f, false);
            return true;
        }
        double k = Math.Floor(halves + eps);
        float frac = (float)(halves - k);
        if (frac < eps) frac = 0f;
        float r = ((long)k % 2 == 0) ? frac : 1f - frac;
        Apply(LeanTweenEasing.Evaluate(ease, r), false);
        return false;
    }

    void Apply(float e, bool atEnd)
    {
        float f = Mathf.LerpUnclamped(from.x, to.x, e);
        Vector3 v = Vector3.LerpUnclamped(from, to, e);
        Transform t = target != null ? target.transform : null;
        switch (kind)
        {
            case Kind.Alpha:
            case Kind.TextAlpha:
                foreach (var p in m_colorTargets)
                {
                    if (!p.Key) continue;
                    Color c = GetColor(p.Key);
                    c.a = atEnd ? to.x : Mathf.LerpUnclamped(p.Value.a, to.x, e);
                    SetColor(p.Key, c);
                }
                break;
            case Kind.Color:
                foreach (var p in m_colorTargets)
                    if (p.Key) SetColor(p.Key, atEnd ? toColor : Color.LerpUnclamped(p.Value, toColor, e));
                break;
            case Kind.Scale: t.localScale = atEnd ? to : v; break;
            case Kind.Move: t.position = atEnd ? to : v; break;
            case Kind.MoveLocal: t.localPosition = atEnd ? to : v; break;
            case Kind.MoveLocalY:
                {
                    Vector3 lp = t.localPosition;
                    lp.y = atEnd ? to.x : f;
                    t.localPosition = lp;
                    break;
                }
            case Kind.AnchoredX:
                {
                    Vector2 ap = rect.anchoredPosition;
                    ap.x = atEnd ? to.x : f;
                    rect.anchoredPosition = ap;
                    break;
                }
            case Kind.AnchoredY:
                {
                    Vector2 ap = rect.anchoredPosition;
                    ap.y = atEnd ? to.x : f;
                    rect.anchoredPosition = ap;
                    break;
                }
            case Kind.Rotate: t.eulerAngles = atEnd ? to : v; break;
            case Kind.RotateZ:
                {
                    Vector3 ea = t.eulerAngles;
                    ea.z = atEnd ? to.x : f;
                    t.eulerAngles = ea;
                    break;
                }
            case Kind.RotateAroundLocal:
                t.localRotation = m_fromRotation * Quaternion.AngleAxis(to.x * e, axis);
                break;
            case Kind.Spline:
                t.position = spline.Point(e);
                break;
            case Kind.Value:
                // the value itself goes to onUpdate (LeanTween calls it)
                break;
        }
        m_lastValue = kind == Kind.Value ? (atEnd ? to.x : f) : e;
    }

    float m_lastValue;
    /// <summary>What onUpdate gets for the last applied step.</summary>
    internal float UpdateArgument { get { return m_lastValue; } }

    // ---- helpers ----
    static float Closest(float from, float to)
    {
        while (to - from > 180f) from += 360f;
        while (from - to > 180f) from -= 360f;
        return from;
    }

    IEnumerable<Component> ColorComponents()
    {
        var list = new List<Component>();
        if (target == null) return list;
        if (recursive)
        {
            if (kind == Kind.TextAlpha) list.AddRange(target.GetComponentsInChildren<Text>(true));
            else
            {
                list.AddRange(target.GetComponentsInChildren<SpriteRenderer>(true));
                list.AddRange(target.GetComponentsInChildren<Graphic>(true));
            }
        }
        else
        {
            if (kind == Kind.TextAlpha) list.AddRange(target.GetComponents<Text>());
            else
            {
                list.AddRange(target.GetComponents<SpriteRenderer>());
                list.AddRange(target.GetComponents<Graphic>());
            }
        }
        if (kind == Kind.Color) list.RemoveAll(c => c is Text); // a colour tween colours images and sprites only
        return list;
    }

    static Color GetColor(Component c)
    {
        if (c is SpriteRenderer sr) return sr.color;
        if (c is Graphic g) return g.color;
        return Color.white;
    }

    static void SetColor(Component c, Color color)
    {
        if (c is SpriteRenderer sr) sr.color = color;
        else if (c is Graphic g) g.color = color;
    }
}
