// Part of the stand-in for the Unity engine: UnityEngine.UI, values kept (nothing drawn).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>No fade is drawn: the alpha is set at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Unity fades the CanvasRenderer's alpha over the duration and leaves Graphic.color
            // unchanged, but this stub changes color.a itself.
            Color c = color;
            c.a = alpha;
            color = c;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public void SetNativeSize() { }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        float valueField;

        /// <summary>Kept within 0..1, the default range.</summary>
        public float value { get { return valueField; } set { valueField = Mathf.Clamp01(value); } }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
