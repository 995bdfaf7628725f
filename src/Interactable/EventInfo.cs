/*
 * Mutable payload that event listeners read and write in turn.
 */
namespace Interactable
{
    internal class EventInfo
    {
        public bool isAllFalse;
        public float f;
        public int i;
        public bool isAllTrue = true;

        internal static readonly EventInfo Empty = new EventInfo();
    }
}
