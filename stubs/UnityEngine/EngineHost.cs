// Stand-in for the Unity player loop: object registry, life cycle, coroutines, Invoke, scenes, Instantiate and serialized-field filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// EngineHost lets a driving program reset the global state, register scene builders, press
    /// keys and advance time, and RunUntil and Settle step frames while waiting on WWW tasks.
    /// Engine keeps objects, components, coroutines, Invoke calls and animation events in static
    /// lists. Each Step is one frame: pending Start calls, fixed steps with FixedUpdate and trigger
    /// contacts, input, Update, Invoke, animation events, coroutines, LateUpdate, end-of-frame
    /// coroutines, then queued destroys. While a scene builder runs, new components go to the
    /// deferred list and get Awake and OnEnable only after the build ends and their null serialized
    /// fields are filled.
    /// </summary>
    public static class EngineHost
    {
        public static void Reset(string persistentDataPath) => Engine.Reset(persistentDataPath);
        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders[name] = build;
        public static void Step(float deltaTime) => Engine.Step(deltaTime);
        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
        public static void Quit() => Engine.Quit();
        public static bool HasQuit => Engine.quitDone;
        // A key pressed by the player: Input.GetKeyDown reads it during the next frame.
        public static void PressKey(KeyCode key) => Input.s_pressed.Add(key);
        // The live components of a type on active objects, in the order they were made (a list's cards in list order).
        public static List<Component> ActiveObjects(Type type) => Engine.components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c) && c.m_go.activeInHierarchy).ToList();
        // Runs frames until no request is on its way and the answers have reached their callbacks.
        public static bool Settle(float timeoutSeconds = 10f)
        {
            bool done = RunUntil(() => !WWW.Pending, timeoutSeconds);
            Step(0.05f);
            Step(0.05f);
            return done;
        }
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float deltaTime = 0.05f)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Step(deltaTime);
                WWW.WaitPending(Math.Max(1, (int)(deltaTime * 1000)));
            }
        }
    }

    internal static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxFillDepth = 3;
        internal const string DdolScene = "DontDestroyOnLoad";

        [ThreadStatic] internal static GameObject s_constructing;
        static int s_nextId;
        internal static int NextId() => System.Threading.Interlocked.Increment(ref s_nextId);

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();
        class Inv { public MonoBehaviour owner; public string name; public float at, rate; public int frame; public bool dead; }

        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<string> loadedScenes = new List<string>();
        internal static string activeScene, buildingScene;
        internal static List<Component> deferred;
        static int frame;
        static bool inFrame, inEof, quitRequested;
        internal static bool quitDone;
        static float fixedAcc;

        // ---------- host ----------
        internal static void Reset(string path)
        {
            deferred = null; buildingScene = null;
            foreach (var g in objects.ToArray()) if (g.m_transform.m_parent == null) DestroyNow(g);
            objects.Clear(); components.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); animationEvents.Clear(); touching.Clear();
            loadedScenes.Clear(); activeScene = null;
            frame = 0; inFrame = inEof = quitRequested = quitDone = false; fixedAcc = 0;
            Time.Reset();
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            PlayerPrefs.Load();
        }

        internal static void Step(float dt)
        {
            frame++;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime;
            inFrame = true;
            try
            {
                foreach (var c in components.ToArray())
                    if (!c.m_started && c.m_enabledCalled && !c.m_destroyed) { c.m_started = true; Send(c, "Start", null); }
                if (Time.timeScale > 0)
                {
                    float frameDelta = Time.deltaTime;
                    fixedAcc += Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
                    while (fixedAcc >= Time.fixedDeltaTime - 1e-6f)
                    {
                        fixedAcc -= Time.fixedDeltaTime; Time.deltaTime = Time.fixedDeltaTime;
                        Pass("FixedUpdate");
                        Contacts();
                    }
                    Time.deltaTime = frameDelta;
                }
                Input.s_down = Input.s_pressed.ToArray();
                Input.s_pressed.Clear();
                Pass("Update");
                RunInvokes();
                RunAnimationEvents();
                RunCoroutines(false);
                Pass("LateUpdate");
                inEof = true; RunCoroutines(true); inEof = false;
                ProcessDestroys();
            }
            finally { inFrame = inEof = false; }
            if (quitRequested) Quit();
        }

        internal static void RequestQuit() { if (inFrame) quitRequested = true; else Quit(); }
        internal static void Quit()
        {
            quitRequested = false;
            if (quitDone) return;
            quitDone = true;
            Broadcast("OnApplicationQuit", null);
        }

        internal static void Broadcast(string msg, object arg)
        {
            foreach (var c in components.ToArray())
                if (c.m_awoken && !c.m_destroyed && c.m_go.activeInHierarchy) Send(c, msg, arg);
        }

        // ---------- messages ----------
        static readonly Dictionary<(Type, string), MethodInfo> s_msg = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Msg(Type t, string name)
        {
            if (s_msg.TryGetValue((t, name), out var m)) return m;
            int n = name == "OnApplicationPause" ? 1 : 0;
            for (var x = t; m == null && x != null && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
                foreach (var mi in x.GetMethods(All))
                    if (mi.Name == name && !mi.IsAbstract && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == n) { m = mi; break; }
            return s_msg[(t, name)] = m;
        }
        internal static void Send(Component c, string name, object arg)
        {
            var m = Msg(c.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb && name == "Start") StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }
        static void Pass(string name)
        {
            foreach (var c in components.ToArray())
                if (c.m_started && c.m_enabledCalled && !c.m_destroyed && Msg(c.GetType(), name) != null) Send(c, name, null);
        }

        internal static MethodInfo FindMethod(Type t, string name, object arg, bool coroutine)
        {
            MethodInfo zero = null, one = null;
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (var mi in x.GetMethods(All))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition || mi.IsAbstract || coroutine && !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType)) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0) zero ??= mi;
                    else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) one ??= mi;
                }
            return arg == null ? zero ?? one : one ?? zero;
        }

        internal static void SendMessageUpwards(GameObject g, string name, object value)
        {
            bool any = false;
            var gos = new List<GameObject>(); for (var t = g.m_transform; t != null; t = t.m_parent) gos.Add(t.m_go);
            foreach (var x in gos)
            {
                if (!x.activeInHierarchy) continue;
                foreach (var c in x.m_components.ToArray())
                {
                    if (c.m_destroyed || c is not MonoBehaviour) continue;
                    var m = FindMethod(c.GetType(), name, value, false);
                    if (m == null) continue;
                    any = true;
                    try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                }
            }
            if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---------- objects & life cycle ----------
        internal static void InitGameObject(GameObject g)
        {
            var prev = s_constructing; s_constructing = g;
            try { g.m_transform = new RectTransform(); } finally { s_constructing = prev; }
            g.m_transform.m_go = g;
            g.m_components.Add(g.m_transform);
            g.m_scene = buildingScene ?? activeScene;
            objects.Add(g);
            components.Add(g.m_transform);
        }

        internal static string SceneOf(GameObject g) => g.m_transform.root.m_go.m_scene;
        internal static IEnumerable<GameObject> Roots(string scene) => objects.Where(g => g.Alive && g.m_transform.m_parent == null && g.m_scene == scene);
        internal static int RootIndex(Transform t) { int i = 0; foreach (var r in Roots(t.m_go.m_scene)) { if (r.m_transform == t) return i; i++; } return 0; }

        internal static bool CanAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;

        internal static Component AddComponent(GameObject g, Type type, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return g.m_transform;
            if (!CanAdd(type)) { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!g.m_components.Any(c => !c.m_destroyed && rc.m_Type0.IsInstanceOfType(c)) && CanAdd(rc.m_Type0)) AddComponent(g, rc.m_Type0, fill);
            var c = Create(g, type);
            Attach(g, c);
            if (deferred != null) { deferred.Add(c); return c; }
            if (fill) Fill(c);
            if (g.activeInHierarchy && !c.m_destroyed) { Awake(c); Enable(c); }
            return c;
        }
        static Component Create(GameObject g, Type type)
        {
            var prev = s_constructing; s_constructing = g;
            try
            {
                Component c;
                try { c = (Component)Activator.CreateInstance(type, true); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); c = (Component)RuntimeHelpers.GetUninitializedObject(type); }
                c.m_go = g;
                return c;
            }
            finally { s_constructing = prev; }
        }
        static void Attach(GameObject g, Component c) { g.m_components.Add(c); components.Add(c); }

        internal static void Awake(Component c)
        {
            if (c.m_awoken || c.m_destroyed) return;
            c.m_awoken = true;
            Send(c, "Awake", null);
        }
        internal static void Enable(Component c)
        {
            if (!c.m_awoken || c.m_enabledCalled || c.m_destroyed || !c.MessagesEnabled || !c.m_go.activeInHierarchy) return;
            c.m_enabledCalled = true;
            Send(c, "OnEnable", null);
        }
        internal static void Disable(Component c)
        {
            if (!c.m_enabledCalled) return;
            c.m_enabledCalled = false;
            Send(c, "OnDisable", null);
        }

        internal static void Walk(GameObject g, Action<GameObject> f, bool activeOnly, bool root = true)
        {
            if (activeOnly && !root && !g.m_activeSelf) return;
            f(g);
            foreach (var t in g.m_transform.m_children.ToArray()) Walk(t.m_go, f, activeOnly, false);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || deferred != null) return;
            if (now)
                Walk(g, x =>
                {
                    foreach (var c in x.m_components.ToArray()) { if (!x.activeInHierarchy) return; Awake(c); Enable(c); }
                }, true);
            else Deactivate(g);
        }
        static void Deactivate(GameObject g) => Walk(g, x =>
        {
            foreach (var c in x.m_components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
        }, true);

        // ---------- destroy ----------
        internal static void Destroy(Object o)
        {
            if ((object)o == null) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }
        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var a = pendingDestroy.ToArray(); pendingDestroy.Clear();
                foreach (var o in a) DestroyNow(o);
            }
            components.RemoveAll(c => c.m_destroyed);
            objects.RemoveAll(g => g.m_destroyed);
        }
        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.m_destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                var all = new List<GameObject>(); Walk(g, all.Add, false);
                foreach (var x in all)
                    foreach (var c in x.m_components.ToArray()) KillComponent(c);
                foreach (var x in all) x.m_destroyed = true;
                g.m_transform.m_parent?.m_children.Remove(g.m_transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.m_go); return; }
                Disable(c);
                KillComponent(c);
                c.m_go?.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }
        static void KillComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c.m_awoken) Send(c, "OnDestroy", null);
            c.m_destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
        }

        internal static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.m_go;
            if (g == null) return;
            // Unity logs a warning when given a non-root object; here the root of any object or
            // component is moved to DontDestroyOnLoad, with no warning.
            g.m_transform.root.m_go.m_scene = DdolScene;
        }

        // ---------- scenes ----------
        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            // Unity's SceneManager.LoadScene finishes loading in the next frame; here the load is
            // synchronous: in Single mode the old roots outside DontDestroyOnLoad are destroyed,
            // the builder runs, and Awake and OnEnable have been sent before the call returns,
            // unless an outer scene build is still running.
            if (name == null || !sceneBuilders.TryGetValue(name, out var build))
            { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in objects.ToArray()) if (!g.m_destroyed && g.m_transform.m_parent == null && g.m_scene != DdolScene) DestroyNow(g);
                loadedScenes.Clear();
            }
            loadedScenes.Add(name);
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = name;
            var prevBuilding = buildingScene; var prevDeferred = deferred;
            var list = new List<Component>();
            buildingScene = name; deferred = list;
            try
            {
                try { build(); } catch (Exception e) { Debug.LogException(e); }
                for (int i = 0; i < list.Count; i++) if (!list[i].m_destroyed) Fill(list[i]);
            }
            finally { buildingScene = prevBuilding; deferred = prevDeferred; }
            if (deferred != null) { deferred.AddRange(list); return; }
            foreach (var c in list) if (!c.m_destroyed && c.m_go.activeInHierarchy) Awake(c);
            foreach (var c in list) Enable(c);
        }

        internal static bool UnloadScene(string name)
        {
            if (name == null || !loadedScenes.Contains(name)) return false;
            foreach (var g in objects.ToArray()) if (!g.m_destroyed && g.m_transform.m_parent == null && g.m_scene == name) DestroyNow(g);
            loadedScenes.Remove(name);
            if (activeScene == name) activeScene = loadedScenes.FirstOrDefault();
            return true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (owner.m_destroyed || !owner.m_go.activeInHierarchy)
            { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return null; }
            var co = new Coroutine { owner = owner };
            co.stack.Push(e);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.ToArray()) if (co.owner == (object)owner) Finish(co);
        }
        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) { Finish(co); return; } continue; }
                co.yieldFrame = frame; co.wait = top.Current;
                if (co.wait is WaitForSeconds w) co.until = Time.time + w.m_Seconds;
                else if (co.wait is WaitForEndOfFrame) co.eofFrame = inFrame && !inEof ? frame : frame + 1;
                else if (co.wait is IEnumerator sub) { co.stack.Push(sub); continue; }
                return;
            }
        }
        static bool Ready(Coroutine co, bool eof)
        {
            if (co.wait is WaitForEndOfFrame) return eof && frame >= co.eofFrame;
            if (eof || frame <= co.yieldFrame) return false;
            return co.wait switch
            {
                WaitForSeconds _ => Time.time >= co.until,
                WWW w => w.isDone,
                AsyncOperation a => a.isDone,
                _ => true,
            };
        }
        static void RunCoroutines(bool eof)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_destroyed) { Finish(co); continue; }
                if (Ready(co, eof)) Advance(co);
            }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float t, float rate)
        {
            if (FindMethod(mb.GetType(), name, null, false) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Inv { owner = mb, name = name, at = Time.time + t, rate = rate, frame = frame });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (var i in invokes) if (i.owner == (object)mb && (name == null || i.name == name)) i.dead = true;
            invokes.RemoveAll(i => i.dead);
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (i.owner.m_destroyed) { i.dead = true; continue; }
                if (frame <= i.frame || Time.time < i.at) continue;
                if (i.rate > 0) i.at += i.rate; else i.dead = true;
                var m = FindMethod(i.owner.GetType(), i.name, null, false);
                try { m?.Invoke(i.owner, m.GetParameters().Length == 0 ? null : new object[] { null }); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
            invokes.RemoveAll(i => i.dead);
        }

        // ---------- animation events ----------
        class AnimEvent { public Animator owner; public float at; public bool unscaled; public string function; }
        static readonly List<AnimEvent> animationEvents = new List<AnimEvent>();
        internal static void AddAnimationEvent(Animator a, float delay, string function)
        {
            bool unscaled = a.updateMode == AnimatorUpdateMode.UnscaledTime;
            animationEvents.Add(new AnimEvent { owner = a, unscaled = unscaled, function = function, at = (unscaled ? Time.realtimeSinceStartup : Time.time) + delay });
        }
        static void RunAnimationEvents()
        {
            foreach (var e in animationEvents.ToArray())
            {
                if (e.owner.m_destroyed) { animationEvents.Remove(e); continue; }
                if ((e.unscaled ? Time.realtimeSinceStartup : Time.time) < e.at || !e.owner.m_go.activeInHierarchy) continue;
                animationEvents.Remove(e);
                SendToScripts(e.owner.m_go, e.function, null);
            }
        }
        static void SendToScripts(GameObject g, string name, object arg)
        {
            foreach (var c in g.m_components.ToArray())
            {
                if (c.m_destroyed || c is not MonoBehaviour) continue;
                var m = FindMethod(c.GetType(), name, arg, false);
                try { m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }

        // ---------- 2D trigger contacts ----------
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>
        /// Unlike Unity, any pair of enabled colliders on different active objects counts once
        /// their boxes overlap, with no Rigidbody2D or isTrigger check, and only OnTriggerEnter2D
        /// is sent: no Stay, Exit or collision messages.
        /// </summary>
        static void Contacts()
        {
            var cs = components.OfType<Collider2D>().Where(c => !c.m_destroyed && c.enabled && c.m_go.activeInHierarchy).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider2D a = cs[i], b = cs[j];
                    if (a.m_go == b.m_go || !Overlap(a.transform, b.transform)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (!a.m_destroyed && a.m_go.activeInHierarchy) SendToScripts(a.m_go, "OnTriggerEnter2D", b);
                    if (!b.m_destroyed && b.m_go.activeInHierarchy) SendToScripts(b.m_go, "OnTriggerEnter2D", a);
                }
            touching = now;
        }
        /// <summary>
        /// Each collider is an axis-aligned box centred on its transform's position with its lossy
        /// scale as full size, ignoring the collider's own shape, size, offset and rotation, which
        /// Unity uses.
        /// </summary>
        static bool Overlap(Transform a, Transform b)
        {
            Vector3 pa = a.position, pb = b.position, sa = a.lossyScale, sb = b.lossyScale;
            return Math.Abs(pa.x - pb.x) <= (Math.Abs(sa.x) + Math.Abs(sb.x)) * 0.5f && Math.Abs(pa.y - pb.y) <= (Math.Abs(sa.y) + Math.Abs(sb.y)) * 0.5f;
        }

        // ---------- serialized fields ----------
        internal static bool IsSerialized(FieldInfo f, bool forFill)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsDefined(typeof(SerializeField), false)) return true;
            // Unity still serializes a public field marked HideInInspector, so it would hold an
            // empty string, list or instance; when filling, such a field is left null here, while
            // Instantiate (forFill false) still copies it.
            return f.IsPublic && !(forFill && f.IsDefined(typeof(HideInInspector), false));
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsPlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        static bool IsGameScript(Type t) => typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins";

        static void Fill(Component c)
        {
            // Placeholders record their depth, so a component on a placeholder three levels down
            // keeps its null fields; this bounds chains where each new placeholder would create
            // the next.
            if (c is not MonoBehaviour || c.m_go.m_blankDepth >= MaxFillDepth) return;
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                FillFields(c, c, t, 0);
        }
        static void FillFields(Component owner, object target, Type t, int plainDepth)
        {
            foreach (var f in t.GetFields(All))
            {
                if (!IsSerialized(f, true) || f.FieldType.IsValueType || f.GetValue(target) != null) continue;
                var v = MakeFor(owner, f.FieldType, f.Name, plainDepth);
                if (v != null) f.SetValue(target, v);
            }
        }
        static object MakeFor(Component owner, Type F, string name, int plainDepth)
        {
            if (F == typeof(string)) return "";
            if (F.IsArray) return F.GetArrayRank() == 1 ? Array.CreateInstance(F.GetElementType(), 0) : null;
            if (IsList(F)) return Activator.CreateInstance(F);
            // Unity leaves an unassigned object reference null; here a null GameObject, Transform
            // or component field gets a new child object named after the field (inactive only for
            // a script with no existing match), and another concrete Object type gets a fresh
            // instance.
            if (typeof(Object).IsAssignableFrom(F))
            {
                if (F == typeof(GameObject)) return Blank(owner, name, true);
                if (typeof(Transform).IsAssignableFrom(F)) return Blank(owner, name, true).m_transform;
                if (typeof(Component).IsAssignableFrom(F))
                {
                    if (!CanAdd(F)) return null;
                    if (IsGameScript(F)) return FindExisting(owner, F) ?? AddComponent(Blank(owner, name, false), F, true);
                    return AddComponent(Blank(owner, name, true), F, true);
                }
                if (F.IsAbstract || F == typeof(Object)) return null;
                var a = (Object)Activator.CreateInstance(F);
                a.name = name;
                return a;
            }
            // Unity fills nested serializable classes down to a depth of ten; here only three
            // plain levels are created and deeper fields stay null.
            if (plainDepth < MaxFillDepth && IsPlainSerializable(F) && F.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ci)
            {
                var o = ci.Invoke(null);
                for (var t = F; t != null && t != typeof(object); t = t.BaseType) FillFields(owner, o, t, plainDepth + 1);
                return o;
            }
            return null;
        }
        static GameObject Blank(Component owner, string name, bool active)
        {
            var g = new GameObject(name) { m_blank = true, m_blankDepth = owner.m_go.m_blankDepth + 1 };
            g.m_activeSelf = active;
            g.m_transform.SetParent(owner.m_go.m_transform, false);
            return g;
        }
        /// <summary>
        /// A script-typed field first reuses a non-placeholder component from owner.m_go.Collect,
        /// then a non-placeholder one among all live components, and only then one on a
        /// placeholder; the owner itself is skipped, so a field of its own type never points back
        /// at it.
        /// </summary>
        static Component FindExisting(Component owner, Type F)
        {
            var inChildren = new List<Component>(); owner.m_go.Collect(F, true, inChildren);
            foreach (var c in inChildren) if (c != owner && !c.m_go.m_blank) return c;
            Component blank = null;
            foreach (var c in components)
                if (!c.m_destroyed && c != owner && F.IsInstanceOfType(c)) { if (!c.m_go.m_blank) return c; blank ??= c; }
            return blank;
        }

        // ---------- Instantiate ----------
        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || !original) throw new ArgumentException("The Object you want to instantiate is null.");
            // Unity's Instantiate also accepts a component or another asset and returns the
            // matching copy; here the original must be a GameObject, and anything else fails at
            // this cast.
            var srcRoot = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            var cloneRoot = CloneTree(srcRoot, map, pairs);
            cloneRoot.name = srcRoot.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, s.GetType(), map, s.GetType().Assembly == typeof(Object).Assembly);
            var t = cloneRoot.m_transform;
            bool act = cloneRoot.m_activeSelf;
            cloneRoot.m_activeSelf = false;
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            foreach (var (_, d) in pairs) components.Add(d);
            if (deferred != null) deferred.AddRange(pairs.Select(p => p.dst).Where(c => c is not Transform));
            cloneRoot.SetActive(act);
            return map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, true) { m_activeSelf = src.m_activeSelf, m_blank = src.m_blank, m_blankDepth = src.m_blankDepth, tag = src.tag };
            var st = src.m_transform;
            var prev = s_constructing; s_constructing = g;
            try { g.m_transform = new RectTransform(); } finally { s_constructing = prev; }
            var t = g.m_transform; t.m_go = g; g.m_components.Add(t);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            g.m_scene = buildingScene ?? activeScene;
            objects.Add(g);
            map[src] = g; map[st] = t;
            pairs.Add((st, t));
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var d = Create(g, c.GetType());
                g.m_components.Add(d);
                if (c is Behaviour sb) ((Behaviour)d).SetEnabledRaw(sb.enabled);
                map[c] = d; pairs.Add((c, d));
            }
            foreach (var ch in st.m_children)
            {
                if (ch.m_go.m_destroyed) continue;
                var cg = CloneTree(ch.m_go, map, pairs);
                cg.m_transform.m_parent = t; t.m_children.Add(cg.m_transform);
            }
            return g;
        }
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, bool engineType)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
            {
                bool eng = engineType || t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!eng && !IsSerialized(f, false)) continue;
                    if (CopyValue(f.GetValue(src), f.FieldType, map, 0, out var v)) f.SetValue(dst, v);
                }
            }
        }
        static readonly MethodInfo s_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static bool CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || t.IsPrimitive || t.IsEnum || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            if (v is Array arr)
            {
                var et = arr.GetType().GetElementType();
                if (arr.Rank != 1) return false;
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { CopyValue(arr.GetValue(i), et, map, depth + 1, out var e); na.SetValue(e, i); }
                r = na; return true;
            }
            var vt = v.GetType();
            if (IsList(vt))
            {
                var et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var x in (IList)v) { CopyValue(x, et, map, depth + 1, out var e); nl.Add(e); }
                r = nl; return true;
            }
            if (vt.IsValueType) return true;
            if (depth < 8 && IsPlainSerializable(vt))
            {
                object n;
                try { n = Activator.CreateInstance(vt, true); } catch (Exception) { n = s_clone.Invoke(v, null); }
                for (var x = vt; x != null && x != typeof(object); x = x.BaseType)
                    foreach (var f in x.GetFields(All))
                    {
                        if (f.IsStatic || f.IsLiteral) continue;
                        if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out var e)) f.SetValue(n, e);
                    }
                r = n; return true;
            }
            return false;
        }
    }
}
