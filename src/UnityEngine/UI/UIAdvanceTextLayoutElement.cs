/*
 * Layout element for a Text. Its minimum sizes are serialized values, and its preferred sizes
 * never go below them. The preferred width is the text's one-line width divided by RowCount minus
 * 1. Its priority of 2 is above the built-in graphics', so parent layout groups use these numbers.
 * It asks for a layout rebuild whenever it is enabled, disabled, reparented or animated.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class UIAdvanceTextLayoutElement : UIBehaviour, ILayoutElement
    {
        [NonSerialized]
        private Text m_Text;

        [SerializeField]
        private float minimalWidth;
        [SerializeField]
        private float minimalHeght;
        private Text text
        {
            get
            {
                // The Text is looked up on first use and then cached.
                if (m_Text == null)
                    m_Text = GetComponent<Text>();
                return m_Text;
            }
        }

        [SerializeField]
        int m_rowCount = 2;
        public int RowCount
        {
            get { return m_rowCount; }
            // Values below 2 are raised to 2, since the preferred width divides by RowCount - 1.
            set { m_rowCount = Math.Max(2, value); }
        }

        virtual public void CalculateLayoutInputHorizontal() {}
        virtual public void CalculateLayoutInputVertical() {}

        public virtual float minWidth { get { return minimalWidth; } }
        public virtual float minHeight { get { return minimalHeght; } }
        /// <summary>
        /// For example, a text 300 wide with RowCount 2 gives 300 / 1 = 300. With a minimal width
        /// of 400 the result is 400.
        /// </summary>
        public virtual float preferredWidth { get { return Mathf.Max(text.preferredWidth / (RowCount - 1), minimalWidth); } }
        /// <summary>
        /// The height is the text's own preferred height, raised to the minimal height when
        /// smaller.
        /// </summary>
        public virtual float preferredHeight { get { return Mathf.Max(text.preferredHeight, minimalHeght); } }
        public virtual float flexibleWidth { get { return text.flexibleWidth; } }
        public virtual float flexibleHeight { get { return text.flexibleHeight; } }

        public virtual int layoutPriority { get { return 2; } }

        protected UIAdvanceTextLayoutElement() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged()
        {
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        protected override void OnBeforeTransformParentChanged()
        {
            SetDirty();
        }

        protected void SetDirty()
        {
            // Rebuild requests are dropped while the component is not active and enabled.
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
