// Stand-in for the GoKit tween library: Go.to / killAllTweensWithTarget, GoTweenConfig, real tweens driven each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, SineIn, SineOut, SineInOut, BackIn, BackOut, BackInOut, ElasticOut, Punch, PunchIn, ElasticPunch }

public enum GoLoopType { RestartFromBeginning, PingPong, Yoyo }

public abstract class AbstractGoTween { }

public class GoTween : AbstractGoTween
{
    public readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    float elapsed;
    bool started;
    internal bool killed;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = Math.Max(duration, 0.0001f);
        this.config = config;
        elapsed = -config.delay;
    }

    // Returns false once the tween has ended (last iteration done, or target destroyed).
    internal bool Step(float dt)
    {
        if (target is UnityEngine.Object o && o == null)
        {
            return false;
        }
        elapsed += dt;
        if (elapsed < 0)
        {
            return true; // still in the delay
        }
        if (!started)
        {
            started = true;
            config.props.ForEach(p => p.begin(target));
        }
        int finished = (int)(elapsed / duration);
        if (config.iterations >= 0 && finished >= config.iterations)
        {
            Apply(config.iterations - 1, 1f);
            return false;
        }
        Apply(finished, elapsed / duration - finished);
        return true;
    }

    // t is the time fraction within the iteration; PingPong/Yoyo play odd iterations backwards.
    void Apply(int iteration, float t)
    {
        bool back = config.loopType != GoLoopType.RestartFromBeginning && iteration % 2 == 1;
        float f = Ease(config.easeType, back ? 1f - t : t);
        config.props.ForEach(p => p.apply(target, f));
    }

    internal void Complete()
    {
        config.onCompleteAction?.Invoke(this);
    }

    static float Ease(GoEaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case GoEaseType.SineIn: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case GoEaseType.SineOut: return Mathf.Sin(t * Mathf.PI / 2f);
            case GoEaseType.SineInOut: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case GoEaseType.BackIn: return t * t * ((s + 1f) * t - s);
            case GoEaseType.BackOut: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case GoEaseType.BackInOut:
                {
                    float s2 = s * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                    t -= 2f;
                    return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
                }
            case GoEaseType.ElasticOut:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
            // Punch eases go out toward the end value and come back: 0 at both ends.
            case GoEaseType.Punch:
                if (t <= 0f || t >= 1f) return 0f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
            case GoEaseType.PunchIn:
                if (t <= 0f || t >= 1f) return 0f;
                return Mathf.Sin(t * Mathf.PI);
            case GoEaseType.ElasticPunch:
                if (t <= 0f || t >= 1f) return 0f;
                return (1f - t) * Mathf.Sin(t * 3f * Mathf.PI);
            default: return t;
        }
    }
}

public class GoTweenConfig
{
    // One tweened property: begin captures the start value, apply sets start + (end - start) * f.
    internal class Prop
    {
        public Action<object> begin;
        public Action<object, float> apply;
    }

    internal readonly List<Prop> props = new List<Prop>();
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> onCompleteAction;

    GoTweenConfig AddVector(Func<object, Vector3> get, Action<object, Vector3> set, Vector3 end, bool isRelative)
    {
        Vector3 from = Vector3.zero, to = end;
        props.Add(new Prop
        {
            begin = t => { from = get(t); to = isRelative ? from + end : end; },
            apply = (t, f) => set(t, Vector3.LerpUnclamped(from, to, f))
        });
        return this;
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
        => scale(new Vector3(endValue, endValue, endValue), isRelative);

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
        => AddVector(t => ((Transform)t).localScale, (t, v) => ((Transform)t).localScale = v, endValue, isRelative);

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
        => AddVector(t => ((Transform)t).localPosition, (t, v) => ((Transform)t).localPosition = v, endValue, isRelative);

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
        => AddVector(t => ((RectTransform)t).anchoredPosition, (t, v) => ((RectTransform)t).anchoredPosition = v, endValue, isRelative);

    public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
        => AddVector(t => ((Transform)t).localEulerAngles, (t, v) => ((Transform)t).localEulerAngles = v, endValue, isRelative);

    // Tweens a Color property of the target, found by name.
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        PropertyInfo info = null;
        Color from = endValue, to = endValue;
        props.Add(new Prop
        {
            begin = t =>
            {
                info = t.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                from = (Color)info.GetValue(t);
                to = isRelative ? from + endValue : endValue;
            },
            apply = (t, f) => info.SetValue(t, Color.LerpUnclamped(from, to, f))
        });
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    // count -1 loops forever (and never completes).
    public GoTweenConfig setIterations(int count, GoLoopType loopType = GoLoopType.RestartFromBeginning)
    {
        iterations = count;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteAction = onComplete;
        return this;
    }
}

public static class Go
{
    static readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        PluginRunner.Ensure();
        var tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    // Stops the target's tweens where they are, without their onComplete.
    public static void killAllTweensWithTarget(object target)
    {
        foreach (var t in tweens.FindAll(t => ReferenceEquals(t.target, target)))
        {
            t.killed = true;
            tweens.Remove(t);
        }
    }

    internal static void Step(float dt)
    {
        foreach (var t in tweens.ToArray())
        {
            if (t.killed || t.Step(dt))
            {
                continue;
            }
            t.killed = true;
            tweens.Remove(t);
            if (!(t.target is UnityEngine.Object o && o == null))
            {
                t.Complete();
            }
        }
    }
}
