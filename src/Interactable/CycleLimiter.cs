/*
 * Counts completed stage cycles: each completion shows the current count through the image holder
 * and then decrements it, sets the state controller's CycleIndex to -1 at 0, and fires
 * OnLimitReach on every completion after that.
 */
using UnityEngine;

namespace Interactable
{
    public class CycleLimiter : ObjectComponent
    {
        [SerializeField]
        private int Count = 1;
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnLimitReach = new UnityEngine.Events.UnityEvent();

        private InteractableObject self;
        private game.CImageHolder Holder;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            Holder = GetComponentInChildren<game.CImageHolder>();
            // Runs once at start, spending one count; e.g. Count 1 sets CycleIndex -1 immediately
            // and the first completion fires OnLimitReach.
            OnObjectStagesComplete(null);
            self.OnObjectStagesComplete.AddListener(OnObjectStagesComplete);
        }
        private void OnObjectStagesComplete(EventInfo info)
        {
            if (Holder)
            {
                Holder.SetSpriteBy(Count);
            }
            Count--;
            if (Count == 0)
            {
                self.GetComponent<StateController>().CycleIndex = -1;
            }
            if (Count < 0)
            {
                OnLimitReach.Invoke();
            }
        }
    }
}
