// Stand-in for Unity's Graphic, MaskableGraphic, Text and Image: colour, text and sprite held for the host to show.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        /// <summary>A graphic that is no raycast target lets the pointer pass through it.</summary>
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>No font is drawn, so the text has no measured size.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        public virtual float preferredWidth => 0;
        public virtual float preferredHeight => 0;
        public virtual float flexibleWidth => -1;
        public virtual float flexibleHeight => -1;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        /// <summary>The sprite's size in canvas units (100 reference pixels a unit).</summary>
        Vector2 NativeSize => m_Sprite == null ? Vector2.zero : m_Sprite.rect.size * (100f / m_Sprite.pixelsPerUnit);

        public override void SetNativeSize()
        {
            if (m_Sprite != null)
                rectTransform.sizeDelta = NativeSize;
        }

        public virtual float minWidth => 0;
        public virtual float minHeight => 0;
        public virtual float preferredWidth => NativeSize.x;
        public virtual float preferredHeight => NativeSize.y;
        public virtual float flexibleWidth => -1;
        public virtual float flexibleHeight => -1;
    }
}
