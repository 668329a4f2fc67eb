// Stand-in for LeanTween's LTDescr: one running tween, its chained settings and its easing curves.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal Func<Vector3> getter;
    internal Action<Vector3> setter;
    // punch and shake: value from (start, ratio), in place of the eased from-to line
    internal Func<Vector3, float, Vector3> curve;
    internal Vector3 from;
    internal Vector3 to;
    internal bool hasFrom;
    internal float time;
    internal float passed;
    internal float delay;
    internal bool started;
    internal bool useEstimatedTime;
    internal int loopCount;
    internal bool loopPingPong;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onComplete;

    #region Chained settings

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setUseEstimatedTime(bool useEstimatedTime)
    {
        this.useEstimatedTime = useEstimatedTime;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        hasFrom = true;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// In this stub the count only takes effect together with setLoopPingPong; without it the tween
    /// still runs once and ends. LeanTween instead repeats the tween that many times.
    /// </summary>
    public LTDescr setLoopCount(int loopCount)
    {
        this.loopCount = loopCount;
        return this;
    }

    // With no count set it goes back and forth for ever.
    public LTDescr setLoopPingPong()
    {
        loopPingPong = true;
        if (loopCount == 0)
        {
            loopCount = -1;
        }
        return this;
    }

    #endregion

    #region Stepping

    // Advances by dt seconds; true once the tween is done.
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            if (!hasFrom)
            {
                from = getter != null ? getter() : Vector3.zero;
            }
        }

        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        setter(curve != null ? curve(from, ratio) : from + (to - from) * Ease(ease, ratio));
        if (ratio < 1f)
        {
            return false;
        }

        if (loopPingPong && loopCount != 1)
        {
            if (loopCount > 0)
            {
                loopCount--;
            }
            Vector3 swap = from;
            from = to;
            to = swap;
            passed = 0f;
            return false;
        }
        return true;
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeOutQuint:
                return 1f - Mathf.Pow(1f - t, 5f);
            case LeanTweenType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
                return 1f + (back + 1f) * Mathf.Pow(t - 1f, 3f) + back * (t - 1f) * (t - 1f);
            case LeanTweenType.easeOutBounce:
                return Bounce(t);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                float s = Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f));
                return t < 0.5f ? -Mathf.Pow(2f, 20f * t - 10f) * s / 2f : Mathf.Pow(2f, -20f * t + 10f) * s / 2f + 1f;
            default:
                return t;
        }
    }

    static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }

    #endregion
}
