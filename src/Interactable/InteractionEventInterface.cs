/*
 * Raises the inspector-wired OnInteractionStart event whenever the object handles an interaction
 * whose checks all passed.
 */
using UnityEngine;

namespace Interactable
{
    public class InteractionEventInterface : ObjectComponent
    {
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnInteractionStart = new UnityEngine.Events.UnityEvent();
        private InteractableObject self;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnHandleInteraction.AddListener(OnHandleInteraction);

        }
        void OnHandleInteraction(EventInfo info)
        {
            if (info.isAllTrue)
            {
                OnInteractionStart.Invoke();
            }
        }
    }
}
