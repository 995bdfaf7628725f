/*
 * Limits passes through the state named StateName. Before each state change while in that state,
 * Count is decremented; at 0 the event's i grows by the number of states and CycleIndex becomes
 * -1, and any later pass fires OnLimitReach.
 */
using UnityEngine;

namespace Interactable
{
    public class StateLimiter : ObjectComponent
    {

        [SerializeField]
        private int Count = 1;
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnLimitReach = new UnityEngine.Events.UnityEvent();
        [SerializeField]
        private string StateName = "Limited";

        InteractableObject self;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.BeforStateChange.AddListener(BeforStateChange);
        }

        private void BeforStateChange(EventInfo info)
        {
            if (self.stateController.CurrentState.StateName != StateName)
                return;
            Count--;
            if (Count == 0)
            {
                info.i += self.stateController.GetStates.Count;
                self.stateController.CycleIndex = -1;
            }
            if (Count < 0)
            {
                OnLimitReach.Invoke();
            }
        }
    }
}
