/*
 * Layout element for an Image. It reports the image's own minimum and flexible sizes, but caps the
 * preferred width and height at serialized maximums. Its priority of 2 is above the built-in
 * graphics' priority, so parent layout groups read these values instead of the Image's own. It
 * asks for a layout rebuild whenever it is enabled, disabled, reparented or animated, so parents
 * query the sizes again.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public class UIAdvanceImageLayoutElement : UIBehaviour, ILayoutElement
    {
        [NonSerialized]
        private Image m_Image;

        [SerializeField]
        private float maximalWidth;
        [SerializeField]
        private float maximalHeght;
        private Image image
        {
            get
            {
                // The Image is looked up on first use and then cached.
                if (m_Image == null)
                    m_Image = GetComponent<Image>();
                return m_Image;
            }
        }

        [SerializeField]
        int m_rowCount = 2;
        public int rowCount
        {
            get { return m_rowCount; }
            // Values above 2 are clamped to 2; lower values pass through unchanged.
            set { m_rowCount = Math.Min(2, value); }
        }


        /// <summary>
        /// Nothing is precomputed here; the size getters work on demand.
        /// </summary>
        virtual public void CalculateLayoutInputHorizontal() { }
        virtual public void CalculateLayoutInputVertical() { }

        public virtual float minWidth { get { return image.minWidth; } }
        public virtual float minHeight { get { return image.minHeight; } }
        /// <summary>
        /// For example, an image preferring 800 wide with a maximum of 500 reports 500.
        /// </summary>
        public virtual float preferredWidth { get { return Mathf.Min(image.preferredWidth, maximalWidth); } }
        public virtual float preferredHeight { get { return Mathf.Min(image.preferredHeight, maximalHeght); } }
        public virtual float flexibleWidth { get { return image.flexibleWidth; } }
        public virtual float flexibleHeight { get { return image.flexibleHeight; } }

        public virtual int layoutPriority { get { return 2; } }

        protected UIAdvanceImageLayoutElement() { }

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
            // Marking before and after reparenting rebuilds the layout under both the old and the
            // new parent.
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
