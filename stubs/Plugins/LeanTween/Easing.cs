// Stand-in for the LeanTween plug-in's easing curves (plain C#, no Unity): the usual Penner-style
// curves, written here from their formulas. f(0) = 0 and f(1) = 1 for every ease; easeShake and
// punch are oscillations that end back at 0 (the tween returns to where it started).
using System;

internal static class LeanTweenEasing
{
    const double C1 = 1.70158, C2 = C1 * 1.525, C3 = C1 + 1;
    const double C4 = 2 * Math.PI / 3, C5 = 2 * Math.PI / 4.5;

    /// <summary>
    /// The back and elastic curves always use the fixed constants above. LeanTween lets a tween
    /// change them with setOvershoot and setPeriod, but this stub takes no such values.
    /// </summary>
    public static float Evaluate(LeanTweenType type, float ratio)
    {
        double t = ratio;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return (float)(t * t);
            case LeanTweenType.easeOutQuad: return (float)(1 - (1 - t) * (1 - t));
            case LeanTweenType.easeInOutQuad: return (float)InOutPow(t, 2);
            case LeanTweenType.easeInCubic: return (float)(t * t * t);
            case LeanTweenType.easeOutCubic: return (float)(1 - Math.Pow(1 - t, 3));
            case LeanTweenType.easeInOutCubic: return (float)InOutPow(t, 3);
            case LeanTweenType.easeInQuart: return (float)Math.Pow(t, 4);
            case LeanTweenType.easeOutQuart: return (float)(1 - Math.Pow(1 - t, 4));
            case LeanTweenType.easeInOutQuart: return (float)InOutPow(t, 4);
            case LeanTweenType.easeInQuint: return (float)Math.Pow(t, 5);
            case LeanTweenType.easeOutQuint: return (float)(1 - Math.Pow(1 - t, 5));
            case LeanTweenType.easeInOutQuint: return (float)InOutPow(t, 5);
            case LeanTweenType.easeInSine: return (float)(1 - Math.Cos(t * Math.PI / 2));
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
            case LeanTweenType.easeInExpo: return t <= 0 ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * t));
            case LeanTweenType.easeInOutExpo:
                if (t <= 0) return 0f;
                if (t >= 1) return 1f;
                return (float)(t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2);
            case LeanTweenType.easeInCirc: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - t * t)));
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
            case LeanTweenType.easeInOutCirc:
                return (float)(t < 0.5
                    ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * t * t))) / 2
                    : (Math.Sqrt(Math.Max(0, 1 - Math.Pow(-2 * t + 2, 2))) + 1) / 2);
            case LeanTweenType.easeInBounce: return (float)(1 - BounceOut(1 - t));
            case LeanTweenType.easeOutBounce: return (float)BounceOut(t);
            case LeanTweenType.easeInOutBounce:
                return (float)(t < 0.5 ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2);
            case LeanTweenType.easeInBack: return (float)(C3 * t * t * t - C1 * t * t);
            case LeanTweenType.easeOutBack: return (float)(1 + C3 * Math.Pow(t - 1, 3) + C1 * Math.Pow(t - 1, 2));
            case LeanTweenType.easeInOutBack:
                return (float)(t < 0.5
                    ? (Math.Pow(2 * t, 2) * ((C2 + 1) * 2 * t - C2)) / 2
                    : (Math.Pow(2 * t - 2, 2) * ((C2 + 1) * (t * 2 - 2) + C2) + 2) / 2);
            case LeanTweenType.easeInElastic:
                if (t <= 0) return 0f;
                if (t >= 1) return 1f;
                return (float)(-Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * C4));
            case LeanTweenType.easeOutElastic:
                if (t <= 0) return 0f;
                if (t >= 1) return 1f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * C4) + 1);
            case LeanTweenType.easeInOutElastic:
                if (t <= 0) return 0f;
                if (t >= 1) return 1f;
                return (float)(t < 0.5
                    ? -(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * C5)) / 2
                    : Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * C5) / 2 + 1);
            case LeanTweenType.punch:
                // one strong swing towards the target, settling back to the start
                if (t <= 0 || t >= 1) return 0f;
                return (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
            case LeanTweenType.easeShake:
                // a quicker back-and-forth around the start, dying out
                if (t <= 0 || t >= 1) return 0f;
                return (float)(Math.Sin(t * Math.PI * 6) * (1 - t));
            default:
                // linear, notUsed and the loop names (once, clamp, pingPong) read as linear
                return ratio;
        }
    }

    static double InOutPow(double t, int p)
    {
        return t < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(t, p) : 1 - Math.Pow(-2 * t + 2, p) / 2;
    }

    static double BounceOut(double t)
    {
        const double n = 7.5625, d = 2.75;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
        if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
        t -= 2.625 / d;
        return n * t * t + 0.984375;
    }
}
