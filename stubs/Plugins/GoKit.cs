// Stands in for GoKit tweens: moves the named properties to their targets over the duration on the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear }

// Runs every live tween from a hidden, lazily created object that survives scene loads.
public class Go : MonoBehaviour
{
    private static Go instance;
    private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    internal static void addTween(AbstractGoTween tween)
    {
        if (instance == null)
        {
            var go = new GameObject("GoKit");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<Go>();
        }
        tweens.Add(tween);
    }

    internal static void removeTween(AbstractGoTween tween) => tweens.Remove(tween);

    private void Update()
    {
        foreach (var t in tweens.ToArray())
            if (t.isPlaying && t.update(Time.deltaTime) && t.autoRemoveOnComplete) tweens.Remove(t);
    }
}

public abstract class AbstractGoTween
{
    public bool autoRemoveOnComplete { get; set; } = true;
    internal bool isPlaying = true, isComplete;
    public void play() { isPlaying = true; }
    // Advances by dt; returns true once the tween has finished.
    internal abstract bool update(float dt);
}

public class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly float length;
    private readonly List<Func<object, Action<float>>> properties;
    private List<Action<float>> appliers;
    private float elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        length = duration;
        properties = config.properties;
    }

    internal override bool update(float dt)
    {
        if (isComplete) return true;
        if (target is UnityEngine.Object uo && !uo) return isComplete = true;
        // The start values are read when the tween first runs.
        appliers ??= properties.ConvertAll(p => p(target));
        elapsed += dt;
        float k = length <= 0f ? 1f : Math.Min(elapsed / length, 1f);
        foreach (var apply in appliers) apply(k);
        return isComplete = k >= 1f;
    }
}

// Plays its tweens one after another; appended tweens leave the global list and are driven from here.
public class GoTweenChain : AbstractGoTween
{
    private readonly List<AbstractGoTween> items = new List<AbstractGoTween>();
    private int index;

    public GoTweenChain() { isPlaying = false; Go.addTween(this); }

    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.removeTween(tween);
        items.Add(tween);
        return this;
    }

    internal override bool update(float dt)
    {
        while (index < items.Count)
        {
            if (!items[index].update(dt)) return false;
            dt = 0f;
            index++;
        }
        return isComplete = true;
    }
}

// Each property reads its start value from the target and moves linearly to its end value (no script tweens relatively).
public class GoTweenConfig
{
    internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();

    /// <summary>
    /// The ease type is ignored and every property moves linearly; GoKit would apply the given
    /// ease, which for Linear, the only value defined here, gives the same motion.
    /// </summary>
    public GoTweenConfig setEaseType(GoEaseType easeType) => this;

    public GoTweenConfig scale(float endValue) => scale(new Vector3(endValue, endValue, endValue));
    /// <summary>
    /// Here and in the overloads below isRelative is ignored, so the end value is always absolute,
    /// whereas GoKit with isRelative true adds it to the start value.
    /// </summary>
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) =>
        Add(endValue, t => ((Transform)t).localScale, (t, v) => ((Transform)t).localScale = v, Vector3.Lerp);
    public GoTweenConfig localPosition(Vector3 endValue) =>
        Add(endValue, t => ((Transform)t).localPosition, (t, v) => ((Transform)t).localPosition = v, Vector3.Lerp);
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) =>
        Add(endValue, o => (float)Get(o, propertyName), (o, v) => Set(o, propertyName, v), (a, b, k) => a + (b - a) * k);
    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) =>
        Add(endValue, o => (Vector3)Get(o, propertyName), (o, v) => Set(o, propertyName, v), Vector3.Lerp);
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) =>
        Add(endValue, o => (Color)Get(o, propertyName), (o, v) => Set(o, propertyName, v), Color.Lerp);

    private GoTweenConfig Add<T>(T end, Func<object, T> get, Action<object, T> set, Func<T, T, float, T> lerp)
    {
        properties.Add(target => { T from = get(target); return k => set(target, lerp(from, end, k)); });
        return this;
    }

    // A named property (or field) of the tween target, nearest declaration first.
    private static MemberInfo Find(object o, string name)
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = o.GetType(); t != null; t = t.BaseType)
            if (((MemberInfo)t.GetProperty(name, F) ?? t.GetField(name, F)) is MemberInfo m) return m;
        throw new MissingMemberException(o.GetType().Name, name);
    }
    private static object Get(object o, string name)
    {
        var m = Find(o, name);
        return m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
    }
    private static void Set(object o, string name, object v)
    {
        var m = Find(o, name);
        if (m is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)m).SetValue(o, v);
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue) =>
        Go.to(self, duration, new GoTweenConfig().localPosition(endValue));
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue) =>
        Go.to(self, duration, new GoTweenConfig().scale(endValue));
}
