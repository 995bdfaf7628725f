// Stand-in for Unity's ILayoutElement, LayoutRebuilder and VerticalLayoutGroup: the vertical group is the only layout pass, so a rebuild request does nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    /// <summary>Stacks the active children down from its pivot, each below the last by its height, in the layout pass before drawing.</summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        protected virtual void LateUpdate()
        {
            float y = 0;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf && child is RectTransform rect)
                {
                    rect.anchoredPosition = new Vector2(0, y - rect.rect.yMax);
                    y -= rect.rect.height;
                }
            }
        }
    }
}
