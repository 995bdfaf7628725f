using System;
using UnityEngine;
using Spine.Unity;

namespace Interactable
{
    /// <summary>
    /// Doubles the current state's work time while water is lacking, tracked by a signed block
    /// count.
    /// </summary>
    public class WaterNeed : ObjectComponent
    {
        private InteractableObject self;
        private int BlockCount;
        private float WorkTime;
        private State WorkState;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            transform
                .Find("Water")
                .gameObject
                .SetActive(true);
            // Captures the base work time of the starting state; a later state's own is taken when
            // the speed is next set.
            WorkTime = self.CurrentState.WorkTime;
            SetObjectSpeed();
        }

        public void SlowdownObject()
        {
            // Clamps a positive count to zero before decrementing, so one slowdown always means
            // water is needed, e.g. 2 becomes -1.
            BlockCount = Math.Max(0, BlockCount) - 1;
            SetObjectSpeed();
        }

        public void SpeedupObject()
        {
            BlockCount++;
            SetObjectSpeed();
        }

        private void SetObjectSpeed()
        {
            if (self == null)
                return;
            // Negative count means unsupplied; the water marker shows and work time is doubled,
            // e.g. 5 becomes 10.
            bool isWaterNeed = BlockCount < 0;
            transform
                .Find("Water")
                .gameObject
                .SetActive(isWaterNeed);
            //set worktime
            if (self.CurrentState != WorkState)
            {
                // The state left behind gets its own time back.
                if (WorkState != null) WorkState.WorkTime = WorkTime;
                WorkState = self.CurrentState;
                WorkTime = WorkState.WorkTime;
            }
            self.CurrentState.WorkTime = isWaterNeed ? WorkTime * 2 : WorkTime;
        }
    }
}
