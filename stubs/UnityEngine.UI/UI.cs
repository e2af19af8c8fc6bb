// Stand-in for UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable, Button, InputField, ScrollRect. Nothing is
// drawn and nothing is clicked: they hold the values the scripts set; InputField.text calls onValueChanged as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        Sprite m_OverrideSprite;
        /// <summary>Shown instead of sprite while set; reads give sprite when it is not.</summary>
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set => m_OverrideSprite = value; }
        public void SetNativeSize() { if (overrideSprite != null && transform is RectTransform rt) rt.sizeDelta = overrideSprite.rect.size; }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
    }
}
