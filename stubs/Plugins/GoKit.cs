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

    private static void EnsureRunner()
    {
        if (instance != null) return;
        var go = new GameObject("GoKit");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<Go>();
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    internal static void addTween(AbstractGoTween tween)
    {
        EnsureRunner();
        if (!tweens.Contains(tween)) tweens.Add(tween);
    }

    internal static void removeTween(AbstractGoTween tween) => tweens.Remove(tween);

    private void Update()
    {
        float dt = Time.deltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (!t.isPlaying) continue;
            if (t.update(dt) && t.autoRemoveOnComplete) tweens.Remove(t);
        }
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
    public readonly object target;
    private readonly float length;
    private readonly List<GoTweenConfig.Property> properties;
    private float elapsed;
    private bool started;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        length = duration;
        properties = new List<GoTweenConfig.Property>(config.properties);
    }

    internal override bool update(float dt)
    {
        if (isComplete) return true;
        if (target == null || (target is UnityEngine.Object uo && uo == null)) return isComplete = true;
        if (!started)
        {
            started = true;
            foreach (var p in properties) p.Prepare(target);
        }
        elapsed += dt;
        float k = length <= 0f ? 1f : Math.Min(elapsed / length, 1f);
        foreach (var p in properties) p.Apply(target, k);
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
        tween.play();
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

public class GoTweenConfig
{
    internal readonly List<Property> properties = new List<Property>();
    internal GoEaseType easeType = GoEaseType.Linear;

    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }

    public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) =>
        Add(new Vector3Property(endValue, isRelative, t => ((Transform)t).localScale, (t, v) => ((Transform)t).localScale = v));
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) =>
        Add(new Vector3Property(endValue, isRelative, t => ((Transform)t).localPosition, (t, v) => ((Transform)t).localPosition = v));

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        var (get, set) = Accessors<float>(propertyName);
        return Add(new FloatProperty(endValue, isRelative, get, set));
    }
    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
    {
        var (get, set) = Accessors<Vector3>(propertyName);
        return Add(new Vector3Property(endValue, isRelative, get, set));
    }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        var (get, set) = Accessors<Color>(propertyName);
        return Add(new ColorProperty(endValue, isRelative, get, set));
    }

    private GoTweenConfig Add(Property p) { properties.Add(p); return this; }

    // Reads and writes a named property (or field) of the tween target by reflection, nearest declaration first.
    private static (Func<object, T>, Action<object, T>) Accessors<T>(string name)
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        MemberInfo Find(object o)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetProperty(name, F) ?? t.GetField(name, F);
                if (m != null) return m;
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }
        return (o => Find(o) is PropertyInfo p ? (T)p.GetValue(o) : (T)((FieldInfo)Find(o)).GetValue(o),
                (o, v) => { if (Find(o) is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)Find(o)).SetValue(o, v); });
    }

    internal abstract class Property
    {
        internal abstract void Prepare(object target);
        internal abstract void Apply(object target, float k);
    }

    private abstract class Property<T> : Property
    {
        private readonly T end;
        private readonly bool relative;
        private readonly Func<object, T> get;
        private readonly Action<object, T> set;
        private T from, to;
        protected Property(T end, bool relative, Func<object, T> get, Action<object, T> set) { this.end = end; this.relative = relative; this.get = get; this.set = set; }
        internal override void Prepare(object target) { from = get(target); to = relative ? Sum(from, end) : end; }
        internal override void Apply(object target, float k) => set(target, Lerp(from, to, k));
        protected abstract T Sum(T a, T b);
        protected abstract T Lerp(T a, T b, float k);
    }

    private sealed class FloatProperty : Property<float>
    {
        public FloatProperty(float e, bool r, Func<object, float> g, Action<object, float> s) : base(e, r, g, s) { }
        protected override float Sum(float a, float b) => a + b;
        protected override float Lerp(float a, float b, float k) => a + (b - a) * k;
    }

    private sealed class Vector3Property : Property<Vector3>
    {
        public Vector3Property(Vector3 e, bool r, Func<object, Vector3> g, Action<object, Vector3> s) : base(e, r, g, s) { }
        protected override Vector3 Sum(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        protected override Vector3 Lerp(Vector3 a, Vector3 b, float k) => new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
    }

    private sealed class ColorProperty : Property<Color>
    {
        public ColorProperty(Color e, bool r, Func<object, Color> g, Action<object, Color> s) : base(e, r, g, s) { }
        protected override Color Sum(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        protected override Color Lerp(Color a, Color b, float k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) =>
        Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) =>
        Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
}
