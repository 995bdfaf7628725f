/*
 * Switches traffic between two rail parts on a fork. It is given the sub-path part and the
 * main-path part. It starts with the second one active, and each completion of the object's stages
 * toggles which one is active. The active part becomes FREE with OK sprites, and the other becomes
 * INVISIBLE with empty sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class RailroadSwitch : ObjectComponent
    {
        protected InteractableObject self;

        bool IsRightActive = true;

        private RailPart LeftRailPart;
        private RailPart RightRailPart;
        

        /// <summary>
        /// Nothing in this class fills or reads this list.
        /// </summary>
        protected List<RailPart> ConnectedRailParts = new List<RailPart>(3);

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnObjectStagesComplete.AddListener(OnObjectStagesComplete);
        }


        public void AttachToRail(RailPart railPartFirst, RailPart railPartSecond)
        {
            // The second argument is the one set active first, because IsRightActive starts as
            // true.
            LeftRailPart = railPartFirst;
            RightRailPart = railPartSecond;
            SetRailParts();
        }

        private void SetRailParts()
        {
            SetActive(RightRailPart, IsRightActive);
            SetActive(LeftRailPart, !IsRightActive);
        }

        private void SetActive(RailPart railPart, bool isActive)
        {
            railPart.State = isActive ? E_RAIL_OBJECT_STATE.FREE : E_RAIL_OBJECT_STATE.INVISIBLE;
            if (isActive)
            {
                railPart.SetOkState();
            }
            else
            {
                railPart.SetEmptyState();
            }
        }

        private void OnObjectStagesComplete(EventInfo info)
        {
            IsRightActive = !IsRightActive;
            SetRailParts();
        }
    }
}
