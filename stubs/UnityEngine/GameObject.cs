// Stand-in for UnityEngine.GameObject: hierarchy node holding a Transform and components, with activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_blank, m_ddol;
        internal int m_blankDepth;
        internal string m_scene;
        string m_tag = "Untagged";

        public GameObject() : this(null) { }
        public GameObject(string name) { SetName(name ?? "New Game Object"); Engine.InitGameObject(this); }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool raw) { SetName(name); }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_tag == tag;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public SceneManagement.Scene scene => new SceneManagement.Scene(Engine.SceneOf(this));

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return m_blank && !m_destroyed && Engine.CanAdd(type) ? Engine.AddComponent(this, type, true) : null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_components) if (!c.m_destroyed && c is T t) results.Add(t); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentInChildren(typeof(T), includeInactive) is T t ? t : default;
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(type, includeInactive, l, true);
            if (l.Count > 0) return l[0];
            return m_blank && !m_destroyed && Engine.CanAdd(type) ? Engine.AddComponent(this, type, true) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            var l = new List<Component>(); Collect(typeof(T), includeInactive, l, false);
            results.Clear(); foreach (var c in l) if (c is T t) results.Add(t);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); Collect(type, includeInactive, l, false); return l.ToArray(); }

        bool Collect(Type type, bool inactive, List<Component> into, bool first)
        {
            if (!inactive && !activeInHierarchy) return false;
            foreach (var c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (first) return true; }
            foreach (var ch in m_transform.m_children.ToArray())
                if (ch.m_go.Collect(type, inactive, into, first) && first) return true;
            return false;
        }

        public T GetComponentInParent<T>() => GetComponentInParent(typeof(T)) is T t ? t : default;
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy) foreach (var c in t.m_go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(new[] { this }, methodName, value, options);
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var l = new List<GameObject>(); for (var t = m_transform; t != null; t = t.m_parent) l.Add(t.m_go);
            Engine.SendMessage(l, methodName, value, options);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var l = new List<GameObject>(); Engine.Walk(this, g => l.Add(g), false);
            Engine.SendMessage(l, methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.objects) if (g.Alive && g.activeInHierarchy && g.name == name) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var g in Engine.objects) if (g.Alive && g.activeInHierarchy && g.m_tag == tag) l.Add(g);
            return l.ToArray();
        }
    }
}
