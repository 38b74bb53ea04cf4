// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image) and Font: plain state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public class Font : Object { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;
        FontStyle m_FontStyle;
        Font m_Font;   // null: the Text draws nothing (as a Text added at runtime, before a font is given)
        public Font font { get => m_Font; set => m_Font = value; }
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        Sprite m_Sprite;
        Type m_Type;
        float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Sizes the rect to the sprite's whole texture, whereas Unity sizes it from the sprite's
        /// own rect divided by its pixels per unit.
        /// </summary>
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Sprite != null && rt != null && m_Sprite.texture != null)
                rt.sizeDelta = new Vector2(m_Sprite.texture.width, m_Sprite.texture.height);
        }
    }
}
