// Stand-in for Unity's rendering, animation, audio and 2D physics components and asset types: they keep their values, nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Assets. A scene's asset references are filled with blank placeholders, hence the parameterless constructors.
    public class Material : Object
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();
        internal Renderer m_Owner;

        public Material() { }
        public Material(Material source) { name = source.name; m_Values = new Dictionary<string, object>(source.m_Values); }

        public Color color { get => m_Values.TryGetValue("_Color", out var c) ? (Color)c : Color.white; set => SetColor("_Color", value); }
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
    }

    public class Texture : Object { }
    public sealed class Texture2D : Texture { }

    public sealed class Sprite : Object
    {
        // A placeholder sprite is 100x100 pixels (the size of a new RectTransform), pivot in the centre.
        public Rect rect { get; set; } = new Rect(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(50, 50);
    }

    public sealed class Mesh : Object { }

    // Rendering components.
    public class Renderer : Component
    {
        Material[] m_Materials = { new Material() };

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material[] sharedMaterials => (Material[])m_Materials.Clone();

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                var m = m_Materials[0];
                if (m != null && m.m_Owner != this) m_Materials[0] = m = new Material(m) { m_Owner = this };
                return m;
            }
            set => m_Materials[0] = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class TextMesh : Component
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class CanvasRenderer : Component
    {
        Material[] m_Materials = new Material[0];
        Mesh m_Mesh;
        public int materialCount { get => m_Materials.Length; set => Array.Resize(ref m_Materials, value); }
        public void SetMaterial(Material material, int index) => m_Materials[index] = material;
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Component
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public sealed class Camera : Behaviour
    {
        const float orthographicSize = 5f;

        // Orthographic projection onto the screen's pixels (bottom-left origin); z is the distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3((p.x / w * 0.5f + 0.5f) * Screen.width, (p.y / h * 0.5f + 0.5f) * Screen.height, p.z);
        }
    }

    // Animation and audio: nothing is drawn or played. An animator keeps only its clips' animation events.
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode { get; set; }
        // The scene's animator controller, as far as scripts see it: for each trigger, the clip's
        // animation events (seconds after the trigger, method called on this object's scripts).
        public readonly Dictionary<string, List<KeyValuePair<float, string>>> TriggerEvents = new Dictionary<string, List<KeyValuePair<float, string>>>();
        public void SetTrigger(string name)
        {
            if (TriggerEvents.TryGetValue(name, out var events))
                foreach (var e in events) Engine.AddAnimationEvent(this, e.Key, e.Value);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
    }

    // 2D physics: no bodies are simulated. A collider is Unity's default 1 x 1 box at its object's position
    // (scaled); when two start to overlap, both objects' scripts get OnTriggerEnter2D once (Engine.Contacts).
    public class Collider2D : Behaviour { }
    public sealed class BoxCollider2D : Collider2D { }
    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }
}
