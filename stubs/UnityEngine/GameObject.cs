// Stand-in for UnityEngine.GameObject: hierarchy node holding a Transform and components, with activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_blank;
        internal int m_blankDepth;
        internal string m_scene;
        string m_tag = "Untagged";

        public GameObject() : this(null) { }
        public GameObject(string name) { SetName(name ?? "New Game Object"); Engine.InitGameObject(this); }
        internal GameObject(string name, bool raw) { SetName(name); }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy);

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
            // With m_blank set, a missing component whose type Engine.CanAdd accepts is added and
            // returned instead of null, unlike Unity, whose GetComponent never adds one.
            return m_blank && !m_destroyed && Engine.CanAdd(type) ? Engine.AddComponent(this, type, true) : null;
        }
        public T GetComponentInChildren<T>()
        {
            var l = new List<Component>();
            Collect(typeof(T), false, l);
            if (l.Count > 0) return (T)(object)l[0];
            // Same m_blank fallback as GetComponent: the component is added to this object itself,
            // where Unity returns null.
            return m_blank && !m_destroyed && Engine.CanAdd(typeof(T)) ? (T)(object)Engine.AddComponent(this, typeof(T), true) : default;
        }
        internal void Collect(Type type, bool inactive, List<Component> into)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) into.Add(c);
            foreach (var ch in m_transform.m_children.ToArray()) ch.m_go.Collect(type, inactive, into);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy) foreach (var c in t.m_go.m_components) if (!c.m_destroyed && c is T r) return r;
            return default;
        }
    }
}
