// Stand-in for Unity's rendering, animation, audio and 2D physics components and asset types: they keep their values, nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Assets. A scene's asset references are filled with blank placeholders, hence the parameterless constructors.
    public class Shader : Object { }

    public class Material : Object
    {
        Dictionary<string, float> m_Floats;
        Dictionary<string, Color> m_Colors;
        Dictionary<string, Texture> m_Textures;
        internal Renderer m_Owner;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            if (source.m_Floats != null) m_Floats = new Dictionary<string, float>(source.m_Floats);
            if (source.m_Colors != null) m_Colors = new Dictionary<string, Color>(source.m_Colors);
            if (source.m_Textures != null) m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get; set; }
        public Color color { get => m_Colors != null && m_Colors.TryGetValue("_Color", out var c) ? c : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => (m_Floats ??= new Dictionary<string, float>())[name] = value;
        public float GetFloat(string name) => m_Floats != null && m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => (m_Colors ??= new Dictionary<string, Color>())[name] = value;
        public Color GetColor(string name) => m_Colors != null && m_Colors.TryGetValue(name, out var v) ? v : default;
        public void SetTexture(string name, Texture value) => (m_Textures ??= new Dictionary<string, Texture>())[name] = value;
        public Texture GetTexture(string name) => m_Textures != null && m_Textures.TryGetValue(name, out var v) ? v : null;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        // A placeholder sprite is 100x100 pixels (the size of a new RectTransform), pivot in the centre.
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Vector2 pivot { get; set; } = new Vector2(50, 50);
        public Texture2D texture { get; set; }
    }

    public sealed class Mesh : Object { }
    public sealed class Font : Object { }
    public sealed class AudioClip : Object { }

    // Rendering components.
    public class Renderer : Component
    {
        // Copied on change, never changed in place: a copy of the renderer (Instantiate) never shares the array.
        Material[] m_Materials = { new Material() };

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1]; a[0] = value; m_Materials = a; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone(); }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m == null || m.m_Owner == this) return m;
                var copy = new Material(m) { m_Owner = this };
                sharedMaterial = copy;
                return copy;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class TextMesh : Component
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Material[] m_Materials = Array.Empty<Material>();
        public Mesh mesh { get; private set; }
        public int materialCount { get => m_Materials.Length; set { var a = new Material[Math.Max(0, value)]; Array.Copy(m_Materials, a, Math.Min(a.Length, m_Materials.Length)); m_Materials = a; } }
        public void SetMaterial(Material material, int index) { if (index >= 0 && index < m_Materials.Length) { var a = (Material[])m_Materials.Clone(); a[index] = material; m_Materials = a; } }
        public Material GetMaterial(int index) => index >= 0 && index < m_Materials.Length ? m_Materials[index] : null;
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Component
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Orthographic projection onto the screen's pixels (bottom-left origin); z is the distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var p = t != null ? Quaternion.Inverse(t.rotation) * (position - t.position) : position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3((p.x / w * 0.5f + 0.5f) * Screen.width, (p.y / h * 0.5f + 0.5f) * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var p = new Vector3((position.x / Math.Max(1, Screen.width) - 0.5f) * 2f * w, (position.y / Math.Max(1, Screen.height) - 0.5f) * 2f * h, position.z);
            var t = transform;
            return t != null ? t.position + t.rotation * p : p;
        }
    }

    // Animation and audio.
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class Animator : Behaviour
    {
        // Parameter values keyed by name; a trigger is a bool that stays set until consumed or reset.
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;

        void Set(string name, object v) => m_Params = new Dictionary<string, object>(m_Params) { [name] = v };
        public void SetTrigger(string name) => Set(name, true);
        public void ResetTrigger(string name) => Set(name, false);
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => m_Params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => m_Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => m_Params.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        public AudioClip clip { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    // 2D physics: nothing is simulated, so no trigger or collision message is ever sent.
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
