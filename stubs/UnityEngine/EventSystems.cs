// Stand-in for UnityEngine.EventSystems (UI event system): there is no pointer, so UI raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        // A Unity scene holds an EventSystem; if none was registered, one is made the first time it is asked for.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(e => e == null);
                if (s_Systems.Count == 0)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    var es = go.AddComponent<EventSystem>();
                    if (!s_Systems.Contains(es)) s_Systems.Add(es);
                }
                return s_Systems[0];
            }
            set { if (value != null) { s_Systems.Remove(value); s_Systems.Insert(0, value); } }
        }

        void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        void OnDisable() => s_Systems.Remove(this);

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
        public bool IsPointerOverGameObject() => false;
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public float distance;
        public int index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => m_GameObject != null;
        public void Clear() => this = default;
    }
}
