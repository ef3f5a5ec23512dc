// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Components take their GameObject from Engine.s_constructing while being built, and pass
    /// lookups, messages, coroutines and Invoke to the static Engine; setting a Behaviour's enabled
    /// flag sends OnEnable or OnDisable through it.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_go;
        internal bool m_awoken, m_enabledCalled, m_started;

        public Component() { m_go = Engine.s_constructing; }

        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_transform;
        internal override string GetName() => m_go?.name;
        internal override void SetName(string v) { if (m_go != null) m_go.name = v; }
        internal virtual bool MessagesEnabled => true;

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public void SendMessageUpwards(string methodName, object value = null) => Engine.SendMessageUpwards(m_go, methodName, value);
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
        internal void SetEnabledRaw(bool v) => m_enabled = v;
        internal override bool MessagesEnabled => m_enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value, true);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, e);
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }
}
