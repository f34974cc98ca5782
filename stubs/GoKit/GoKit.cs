// Stand-in for GoKit: Go, GoTween, GoTweenFlow, their configs and the ease/loop types as the game
// calls them. Tweens advance with the frame loop (Time.deltaTime), end on their end values and then
// call onComplete; properties are set by name on the target (localScale, color, alpha, ...).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only four easings; GoKit's own GoEaseType has many more, such as sine, back and bounce, so code
/// using those names will not build against this stub.
/// </summary>
public enum GoEaseType { Linear, QuadOut, CubicOut, ElasticOut }

public enum GoLoopType { RestartFromBeginning, PingPong }

public static class Go
{
    static readonly List<AbstractGoTween> Tweens = new List<AbstractGoTween>();
    static GoRunner _runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        tween.play();
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (var t in Tweens.ToArray())
            if (t is GoTween g && g.target == target) t.destroy();
    }

    internal static void Register(AbstractGoTween tween)
    {
        if (_runner == null)
        {
            var go = new GameObject("[GoKit]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<GoRunner>();
        }
        if (!Tweens.Contains(tween)) Tweens.Add(tween);
    }

    internal static void Remove(AbstractGoTween tween) { Tweens.Remove(tween); }

    // Hidden object kept across scenes; the engine's Update moves every running tween.
    sealed class GoRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in Tweens.ToArray())
                if (t.running && t.Step(Time.deltaTime) && t.autoRemoveOnComplete) Tweens.Remove(t);
        }
    }
}

public abstract class AbstractGoTween
{
    public bool autoRemoveOnComplete = true;
    internal float duration, time;
    internal int iterations = 1, done;
    internal GoLoopType loopType;
    internal bool running, reversed, started, inFlow;
    internal Action<AbstractGoTween> completed, initialized;

    public void play()
    {
        running = true;
        if (!inFlow) Go.Register(this);
    }

    // Runs the other way from where it is now.
    public void reverse()
    {
        reversed = !reversed;
        play();
    }

    public void destroy()
    {
        running = false;
        Go.Remove(this);
    }

    internal void Begin()
    {
        started = true;
        if (initialized != null) initialized(this);
        OnBegin();
    }

    protected virtual void OnBegin() { }

    // Sets the state at time t (0 to duration) of one iteration.
    internal abstract void Apply(float t);

    // One frame; true once the last iteration is over.
    internal bool Step(float dt)
    {
        if (!started) Begin();
        time += reversed ? -dt : dt;
        bool edge = reversed ? time <= 0f : time >= duration;
        time = Mathf.Clamp(time, 0f, duration);
        Apply(time);
        if (!edge) return false;
        done++;
        if (iterations < 0 || done < iterations)
        {
            if (loopType == GoLoopType.PingPong) reversed = !reversed;
            else time = reversed ? duration : 0f;
            return false;
        }
        running = false;
        if (completed != null) completed(this);
        return true;
    }
}

public class GoTween : AbstractGoTween
{
    public readonly object target;
    readonly GoTweenConfig _config;
    readonly List<object> _from = new List<object>(), _to = new List<object>();

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        _config = config;
        completed = onComplete ?? config.completed;
        initialized = config.initialized;
    }

    protected override void OnBegin()
    {
        foreach (var p in _config.props)
        {
            var from = Get(p.name);
            _from.Add(from);
            _to.Add(p.relative ? Mix(from, p.value, 1f, true) : p.value);
        }
    }

    internal override void Apply(float t)
    {
        if (target is UnityEngine.Object o && o == null) return;
        float k = duration > 0f ? Ease(_config.ease, t / duration) : 1f;
        for (int i = 0; i < _from.Count; i++)
            Set(_config.props[i].name, k >= 1f ? _to[i] : Mix(_from[i], _to[i], k, false));
    }

    MemberInfo Member(string name)
    {
        return target.GetType().GetMember(name, BindingFlags.Public | BindingFlags.Instance)[0];
    }

    object Get(string name)
    {
        var m = Member(name);
        return m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target);
    }

    void Set(string name, object value)
    {
        var m = Member(name);
        if (m is PropertyInfo p) p.SetValue(target, value);
        else ((FieldInfo)m).SetValue(target, value);
    }

    // add: a + b; else the way from a to b at k.
    static object Mix(object a, object b, float k, bool add)
    {
        switch (a)
        {
            case float f: return add ? f + (float)b : f + ((float)b - f) * k;
            case Vector2 v: return add ? v + (Vector2)b : v + ((Vector2)b - v) * k;
            case Vector3 v: return add ? v + (Vector3)b : v + ((Vector3)b - v) * k;
            case Color c: return add ? c + (Color)b : c + ((Color)b - c) * k;
            default: return add ? (Quaternion)a * (Quaternion)b : Quaternion.SlerpUnclamped((Quaternion)a, (Quaternion)b, k);
        }
    }

    static float Ease(GoEaseType ease, float t)
    {
        switch (ease)
        {
            case GoEaseType.QuadOut: return 1f - (1f - t) * (1f - t);
            case GoEaseType.CubicOut: t -= 1f; return t * t * t + 1f;
            case GoEaseType.ElasticOut:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            default: return t;
        }
    }
}

public class GoTweenFlow : AbstractGoTween
{
    readonly List<KeyValuePair<float, AbstractGoTween>> _items = new List<KeyValuePair<float, AbstractGoTween>>();

    public GoTweenFlow(GoTweenCollectionConfig config = null)
    {
        if (config == null) return;
        iterations = config.iterations;
        loopType = config.loopType;
        completed = config.completed;
    }

    public GoTweenFlow insert(float startTime, AbstractGoTween tween)
    {
        tween.inFlow = true;
        _items.Add(new KeyValuePair<float, AbstractGoTween>(startTime, tween));
        duration = Mathf.Max(duration, startTime + tween.duration);
        return this;
    }

    // Each child begins when the flow's time reaches its start and then follows the flow's time.
    internal override void Apply(float t)
    {
        foreach (var item in _items)
        {
            if (!item.Value.started)
            {
                if (t < item.Key) continue;
                item.Value.Begin();
            }
            item.Value.Apply(Mathf.Clamp(t - item.Key, 0f, item.Value.duration));
        }
    }
}

/// <summary>
/// GoKit's config also offers setDelay and setIterations for a single tween; neither exists here,
/// so a GoTween always runs once with no delay and only a GoTweenFlow repeats.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();
    internal GoEaseType ease;
    internal Action<AbstractGoTween> completed, initialized;

    GoTweenConfig Prop(string name, object value, bool isRelative)
    {
        props.Add((name, value, isRelative));
        return this;
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false) { return Prop("localScale", new Vector3(endValue, endValue, endValue), isRelative); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Prop("localScale", endValue, isRelative); }
    public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) { return Prop("localRotation", endValue, isRelative); }
    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false) { return Prop("anchoredPosition", endValue, isRelative); }
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Prop(propertyName, endValue, isRelative); }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Prop(propertyName, endValue, isRelative); }

    public GoTweenConfig setEaseType(GoEaseType easeType) { ease = easeType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { completed = onComplete; return this; }
    public GoTweenConfig onInit(Action<AbstractGoTween> onInit) { initialized = onInit; return this; }
}

public class GoTweenCollectionConfig
{
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal Action<AbstractGoTween> completed;

    public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenCollectionConfig onComplete(Action<AbstractGoTween> onComplete) { completed = onComplete; return this; }
}
