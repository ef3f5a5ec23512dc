// Stand-in for Unity UI (UnityEngine.UI.dll) and UnityEngine.Events: widgets keep the state scripts set and read, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Replaced, never changed in place, so a copied event (Instantiate) never shares listeners with its original.
        internal Delegate[] m_Calls = Array.Empty<Delegate>();
        internal void Add(Delegate d) { if (d == null) return; var a = new Delegate[m_Calls.Length + 1]; m_Calls.CopyTo(a, 0); a[^1] = d; m_Calls = a; }
        internal void Remove(Delegate d) { var l = new List<Delegate>(m_Calls); int i = l.LastIndexOf(d); if (i >= 0) { l.RemoveAt(i); m_Calls = l.ToArray(); } }
        public void RemoveAllListeners() => m_Calls = Array.Empty<Delegate>();
        public int GetListenerCount() => m_Calls.Length;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in m_Calls) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;

        // No glyphs: an average glyph is taken as half the font size wide, a line as 1.15 font sizes high.
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                var rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f, glyph = fontSize * 0.5f;
                int lines = 0;
                foreach (var p in m_Text.Split('\n'))
                    lines += width > glyph ? Math.Max(1, (int)Math.Ceiling(p.Length * glyph / width)) : 1;
                return lines * fontSize * 1.15f * lineSpacing;
            }
        }
        public virtual float preferredWidth
        {
            get { float w = 0; foreach (var p in m_Text.Split('\n')) w = Math.Max(w, p.Length * fontSize * 0.5f); return w; }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (sprite == null || rt == null) return;
            var r = sprite.rect;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(r.width, r.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        Graphic m_TargetGraphic;
        public bool interactable { get; set; } = true;
        // In a scene the target graphic is the Image on the same object (set up when the widget is made).
        public Graphic targetGraphic
        {
            get { if (m_TargetGraphic == null && gameObject != null) m_TargetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>(); return m_TargetGraphic; }
            set => m_TargetGraphic = value;
        }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class Slider : Selectable
    {
        float m_Min, m_Max = 1f, m_Value;
        public float minValue { get => m_Min; set { m_Min = value; this.value = m_Value; } }
        public float maxValue { get => m_Max; set { m_Max = value; this.value = m_Value; } }
        public bool wholeNumbers { get; set; }
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp(value, m_Min, m_Max); m_Value = wholeNumbers ? (float)Math.Round(v) : v; }
        }
        public float normalizedValue { get => m_Max == m_Min ? 0f : (m_Value - m_Min) / (m_Max - m_Min); set => this.value = m_Min + (m_Max - m_Min) * value; }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        public int characterLimit { get; set; }
        public string text
        {
            get => m_Text;
            set { var v = value ?? ""; m_Text = characterLimit > 0 && v.Length > characterLimit ? v.Substring(0, characterLimit) : v; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    public class GraphicRaycaster : UIBehaviour
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }
}
