// Stand-in for Unity's ScrollRect, Scrollbar and Slider: the values the code sets, held, and the scroll content moved by its velocity; nothing is drawn or dragged.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition { get; set; }

        /// <summary>Inertia: the content moves by the velocity, which decelerates at Unity's default rate and stops below 1.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null || velocity == Vector2.zero)
                return;
            float dt = Time.unscaledDeltaTime;
            var v = velocity * Mathf.Pow(0.135f, dt);
            velocity = new Vector2(Mathf.Abs(v.x) < 1 ? 0 : v.x, Mathf.Abs(v.y) < 1 ? 0 : v.y);
            m_Content.anchoredPosition += velocity * dt;
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
