// Stand-in for Unity UI (UnityEngine.UI.dll) and UnityEngine.Events: widgets keep the state scripts set and read, nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        internal UnityAction m_Calls;
        public void AddListener(UnityAction call) => m_Calls += call;
        public void RemoveAllListeners() => m_Calls = null;
        public void Invoke() => m_Calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        /// <summary>
        /// Fixed at 14 and not settable, unlike Unity's Text, whose fontSize is a public property.
        /// </summary>
        const int fontSize = 14;

        // No glyphs: an average glyph is taken as half the font size wide, a line as 1.15 font sizes high.
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                float width = rectTransform.rect.width, glyph = fontSize * 0.5f;
                int lines = 0;
                foreach (var p in m_Text.Split('\n'))
                    lines += width > glyph ? Math.Max(1, (int)Math.Ceiling(p.Length * glyph / width)) : 1;
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        Image m_Image;
        public bool interactable { get; set; } = true;
        // In a scene the target graphic is the Image on the same object (set up when the widget is made).
        public Image image { get { if (m_Image == null) m_Image = GetComponent<Image>(); return m_Image; } set => m_Image = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing clicks in this stub, so the event fires only when a script calls Invoke. In
        /// Unity a pointer click on the button fires it.
        /// </summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class Slider : Selectable
    {
        float m_Max = 1f, m_Value;
        public float maxValue { get => m_Max; set { m_Max = value; this.value = m_Value; } }
        /// <summary>
        /// The lower bound is always 0, while Unity's Slider clamps to a settable minValue.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0f, m_Max); }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class ScrollRect : UIBehaviour
    {
        public bool horizontal { get; set; } = true;
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1;
    }

    public class GraphicRaycaster : UIBehaviour { }
}
