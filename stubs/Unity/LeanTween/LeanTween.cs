// Stand-in for the LeanTween tweening library (LeanTween, LTDescr and its Transform extensions); see README.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One tween: moves a value of a transform from its start to the target over the duration.</summary>
public class LTDescr
{
    private readonly Transform m_Target;
    private readonly Vector3 m_From;
    private readonly Vector3 m_To;
    private readonly float m_Duration;
    private readonly Action<Transform, Vector3> m_Apply;
    private double m_Passed;
    private bool m_EaseOutQuart;
    private bool m_IgnoreTimeScale;

    internal LTDescr(Transform target, Vector3 from, Vector3 to, float duration, Action<Transform, Vector3> apply)
    {
        m_Target = target;
        m_From = from;
        m_To = to;
        m_Duration = duration;
        m_Apply = apply;
    }

    /// <summary>Eases with 1 - (1 - t)^4 instead of linearly.</summary>
    public LTDescr setEaseOutQuart()
    {
        m_EaseOutQuart = true;
        return this;
    }

    /// <summary>true: advances on unscaled time (ignores Time.timeScale).</summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        m_IgnoreTimeScale = useUnScaledTime;
        return this;
    }

    /// <summary>Advances one frame; false once finished (on the target) or when the object is destroyed.</summary>
    internal bool Tick()
    {
        if (m_Target == null)
        {
            return false;
        }
        m_Passed += m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = m_Duration > 0f ? (float)Math.Min(1.0, m_Passed / m_Duration) : 1f;
        float k = m_EaseOutQuart ? 1f - Mathf.Pow(1f - t, 4f) : t;
        m_Apply(m_Target, t >= 1f ? m_To : m_From + (m_To - m_From) * k);
        return t < 1f;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> s_Tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.FrameUpdate += () => s_Tweens.RemoveAll(tween => !tween.Tick());
        EngineHost.Resetting += s_Tweens.Clear;
    }

    internal static LTDescr Add(LTDescr tween)
    {
        s_Tweens.Add(tween);
        return tween;
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time) =>
        LeanTween.Add(new LTDescr(transform, transform.localScale, to, time, (t, v) => t.localScale = v));

    public static LTDescr LeanMoveLocalY(this Transform transform, float to, float time) =>
        LeanTween.Add(new LTDescr(transform, new Vector3(0f, transform.localPosition.y, 0f), new Vector3(0f, to, 0f), time,
            (t, v) => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z)));
}
