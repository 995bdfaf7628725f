    /*
     * Connects a map object to the RailParts it sits on and keeps their states in step with its
     * own. Setting State writes the value to every attached part, and AttachToRail and
     * DetachToRail maintain that list. Finishing all the object's stages makes the object and its
     * parts FREE, with an empty resource list. BLOCK and SPEED_DOWN objects also give their parts
     * the current price, and SPEED_DOWN objects add the parts' HitImage to the main image.
     */
    using System.Collections.Generic;
using UnityEngine;
using game;
namespace Interactable
{
    public class RailObject : ObjectComponent
    {
        public int ConnectedRailPartConut = 1;
        protected List<RailPart> ConnectedRailParts = new List<RailPart>(3);
        protected InteractableObject self;
        [SerializeField] E_RAIL_OBJECT_STATE state;

        public E_RAIL_OBJECT_STATE State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                // Parts that were detached earlier no longer receive the new value.
                foreach (RailPart part in ConnectedRailParts)
                {
                    part.State = value;
                }
            }
        }

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnObjectStagesComplete.AddListener(OnObjectStagesComplete);
            if (state == E_RAIL_OBJECT_STATE.SPEED_DOWN)
            {
                // A SPEED_DOWN object hides its img_0 child.
                self.mainImage.transform.Find("img_0").gameObject.SetActive(false);
            }
        }

        internal virtual void TrainArrived(Train train)
        {

        }

        internal virtual void AttachToRail(RailPart railPart)
        {
            ConnectedRailParts.Add(railPart);
            railPart.State = this.State;
            if (state == E_RAIL_OBJECT_STATE.BLOCK || state == E_RAIL_OBJECT_STATE.SPEED_DOWN)
            {
                // The attached part gets the current stage's price as its state resources.
                railPart.SetState(self.CurrentState.Price.Resources);

                if (state == E_RAIL_OBJECT_STATE.SPEED_DOWN)
                {
                    self.mainImage.AddChild(railPart.GetComponentInChildren<HitImage>());
                }
            }
        }
        internal virtual void DetachToRail(RailPart railPart)
        {
            ConnectedRailParts.Remove(railPart);
            if (state == E_RAIL_OBJECT_STATE.SPEED_DOWN)
            {
                // Mirrors AttachToRail, which added this part's HitImage only for SPEED_DOWN.
                self.mainImage.RemoveChild(railPart.GetComponentInChildren<HitImage>());
            }
        }

        internal virtual void OnObjectStagesComplete(EventInfo info)
        {
            State = E_RAIL_OBJECT_STATE.FREE;
            foreach (RailPart part in ConnectedRailParts)
            {
                part.SetState(game.ResourceList.EmptyResourceList);
            }
        }
    }
}
