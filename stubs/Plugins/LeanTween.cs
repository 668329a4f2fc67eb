// Stand-in for the LeanTween tween library: LeanTween, LeanTweenType and the LeanAlpha extension.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeOutQuint,
    easeInBack,
    easeOutBack,
    easeOutBounce,
    easeOutElastic,
    easeInOutElastic
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    // Hidden object that steps every tween once a frame; it survives scene loads. The unscaled
    // step is measured from Time.unscaledTime between frames.
    class Runner : MonoBehaviour
    {
        float lastUnscaledTime = Time.unscaledTime;

        void Update()
        {
            float unscaled = Time.unscaledTime - lastUnscaledTime;
            lastUnscaledTime = Time.unscaledTime;
            Step(unscaled);
        }
    }

    #region Tweens

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        Graphic graphic = gameObject.GetComponent<Graphic>();
        return Add(gameObject, time, new Vector3(to, 0f, 0f),
            () => new Vector3(graphic != null ? graphic.color.a : 1f, 0f, 0f),
            v =>
            {
                if (graphic != null)
                {
                    Color c = graphic.color;
                    c.a = v.x;
                    graphic.color = c;
                }
            });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, to, () => t.localPosition, v => t.localPosition = v);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0f, 0f), () => new Vector3(t.localPosition.x, 0f, 0f),
            v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0f, 0f), () => new Vector3(t.localPosition.y, 0f, 0f),
            v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, to, () => t.localScale, v => t.localScale = v);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0f, 0f), () => new Vector3(t.localScale.x, 0f, 0f),
            v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, new Vector3(to, 0f, 0f), null, v => callOnUpdate(v.x))
            .setFrom(new Vector3(from, 0f, 0f));
    }

    // Grows the scale by up to `amount` times and swings back to where it started.
    public static LTDescr punchScale(GameObject gameObject, float amount, float time)
    {
        LTDescr d = scale(gameObject, Vector3.zero, time);
        d.curve = (start, r) => start * (1f + amount * Mathf.Sin(r * Mathf.PI * 3f) * (1f - r));
        return d;
    }

    // Shakes the local position by up to `magnitude`, dying away and ending where it started:
    // preset is a fixed side-to-side pattern, otherwise random offsets.
    public static LTDescr shakePosition(GameObject gameObject, float magnitude, float time, bool preset = true)
    {
        LTDescr d = moveLocal(gameObject, Vector3.zero, time);
        d.curve = (start, r) =>
        {
            float m = magnitude * (1f - r);
            if (preset)
            {
                return start + new Vector3(Mathf.Sin(r * Mathf.PI * 16f) * m, 0f, 0f);
            }
            return start + new Vector3(UnityEngine.Random.Range(-m, m), UnityEngine.Random.Range(-m, m), 0f);
        };
        return d;
    }

    #endregion

    #region Running

    static LTDescr Add(GameObject gameObject, float time, Vector3 to, Func<Vector3> getter, Action<Vector3> setter)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        LTDescr d = new LTDescr { target = gameObject, time = time, to = to, getter = getter, setter = setter };
        tweens.Add(d);
        return d;
    }

    // Tweens added by a callback start stepping next frame; a tween whose object is gone is
    // dropped without its callback.
    static void Step(float unscaledDeltaTime)
    {
        int count = tweens.Count;
        for (int i = 0; i < count; i++)
        {
            LTDescr d = tweens[i];
            bool done;
            try
            {
                done = d.target == null || d.Step(d.useEstimatedTime ? unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                done = true;
            }
            if (!done)
            {
                continue;
            }
            tweens.RemoveAt(i--);
            count--;
            if (d.target != null && d.onComplete != null)
            {
                try
                {
                    d.onComplete();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
    }

    #endregion
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanAlpha(this GameObject gameObject, float to, float time)
    {
        return LeanTween.alpha(gameObject, to, time);
    }
}
