// Stand-in for Unity's event data and pointer handler interfaces of UnityEngine.EventSystems.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal BaseEventData() { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        /// <summary>
        /// Unity's PointerEventData constructor is public and takes an EventSystem, while this one
        /// is internal and takes nothing.
        /// </summary>
        internal PointerEventData() { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
