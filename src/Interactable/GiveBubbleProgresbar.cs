/*
 * Shows another object's progress in this object's bubble: progress events from targetObject are
 * stored, and once one has arrived (progres starts at -1) the bubble gets a load function
 * returning the latest value.
 */
using game;
using UnityEngine;

namespace Interactable
{
    public class GiveBubbleProgresbar : ObjectComponent
    {
        [SerializeField]
        private InteractableObject targetObject;
        InteractableObject self;
        float progres = -1;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
            targetObject.OnStateProgress.AddListener(i => progres = i.f);
        }
        void OnBubbleInfoUpdate(BubbleInfo info)
        {
            if(progres >= 0)
            {
                info.getLoad = () => progres;
            }
        }
    }
}
