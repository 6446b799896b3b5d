// Stand-in for the LeanTween tweening library: values, moves, scales, alphas and local rotations
// that advance each frame from a hidden scene object, with eases, delays, loops and completion.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// There are only five ease types here, far fewer than LeanTween offers. Every tween sits in one
/// static list, and a hidden runner object's Update steps that list by Time.deltaTime.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeOutElastic, easeInOutCubic, easeShake }

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float delay;
    internal float elapsed;
    internal int loops = 1;
    internal bool pingPong;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;
    internal Action onComplete;
    internal bool begun;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; loops = -1; return this; }
    public LTDescr setLoopClamp() { loops = -1; return this; }
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

    internal float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad:
                return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeOutElastic:
                return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            case LeanTweenType.easeShake:
                return (float)Math.Sin(t * 2 * Math.PI);
            default:
                return t;
        }
    }

    /// <summary>Advances by dt; true once the tween has ended.</summary>
    internal bool Advance(float dt)
    {
        if (delay > 0)
        {
            delay -= dt;
            return false;
        }
        if (!begun)
        {
            begun = true;
            if (begin != null)
            {
                begin();
            }
        }
        elapsed += dt;
        int cycles = time <= 0 ? loops : (int)(elapsed / time);
        bool done = loops > 0 && cycles >= loops;
        float t = done ? 1 : (elapsed - cycles * time) / time;
        apply(Eased(pingPong && cycles % 2 == 1 ? 1 - t : t));
        return done;
    }
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween runner;

    private static LTDescr Add(GameObject target, float time, Action<float> apply, Action begin = null)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            runner = go.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { target = target, time = time, apply = apply, begin = begin };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject target, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(target, time, t => callOnUpdate(from + (to - from) * t));
    }

    public static LTDescr value(GameObject target, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return Add(target, time, t => callOnUpdate(Color.Lerp(from, to, t)));
    }

    public static LTDescr move(RectTransform rect, Vector2 to, float time)
    {
        Vector2 from = rect.anchoredPosition;
        return Add(rect.gameObject, time, t => rect.anchoredPosition = from + (to - from) * t, () => from = rect.anchoredPosition);
    }

    public static LTDescr scale(RectTransform rect, Vector3 to, float time)
    {
        Vector3 from = rect.localScale;
        return Add(rect.gameObject, time, t => rect.localScale = from + (to - from) * t, () => from = rect.localScale);
    }

    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        Image image = rect.GetComponent<Image>();
        float from = image.color.a;
        return Add(rect.gameObject, time, t =>
        {
            Color c = image.color;
            c.a = from + (to - from) * t;
            image.color = c;
        }, () => from = image.color.a);
    }

    public static LTDescr rotateAroundLocal(GameObject target, Vector3 axis, float add, float time)
    {
        Quaternion from = target.transform.localRotation;
        return Add(target, time, t => target.transform.localRotation = from * Quaternion.AngleAxis(add * t, axis), () => from = target.transform.localRotation);
    }

    public static void cancel(GameObject target)
    {
        tweens.RemoveAll(d => d.target == target);
    }

    private void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (tweens.Contains(d) && d.Advance(Time.deltaTime))
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                {
                    d.onComplete();
                }
            }
        }
    }

    private void OnDestroy()
    {
        tweens.Clear();
        runner = null;
    }
}
