/*
 * Keeps an object's ordered list of states and the index of the current one, and advances it when
 * work progress reaches 1. Each State bundles a stage's price, income, required workers, work
 * time, sprite and interaction callbacks. Advancing first fires BeforStateChange, which banks the
 * current state's income as hidden resources. It then moves the index, wrapping to CycleIndex with
 * a completion event past the last state, and finally fires OnStateChange with the new index.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    [Serializable]
    public class State
    {
        public string StateName;
        [Header("Price & Income")]
        public StagePrice Price;
        public StageIncom Incom;
        [Header("Workers")]
        public List<RequiredWorker> RequiredWorkers;
        public float WorkTime;
        [Header("Stage Sprite")]
        [Tooltip("If set, this sprite would be set after stage completion")]
        public Sprite StateSprite;
        [Header("Interaction")]
        public Interaction interaction;
        
        /// <summary>
        /// Copies everything except StateName and StateSprite; afterwards RequiredWorkers is the
        /// same list instance as the source's.
        /// </summary>
        public void OverrideState(State s){
            Price = s.Price;
            Incom = s.Incom;
            RequiredWorkers = s.RequiredWorkers;
            WorkTime = s.WorkTime;
            interaction = s.interaction;
        }
    }

    public class StateController : MonoBehaviour
    {
        /// <summary>
        /// Index the object returns to after its last state; -1 leaves it with no current state.
        /// </summary>
        [SerializeField] public int CycleIndex = -1;
        [SerializeField] List<State> states;
        
        InteractableObject self;    

        [NonSerialized] public int currentStateIndex;

        internal void OnStartObject()
        {
            // An empty list marks the object as stateless and skips all listener setup.
            if (states.Count <= 0)
            {
                currentStateIndex = -1;
                return;
            }

            self = GetComponent<InteractableObject>();
            self.OnStateProgress.AddListener(CheckProgressStartEnd);
            self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);
            self.BeforStateChange.AddListener(
                i => CLevelController.Instance.AddHiddenResources(CurrentState.Incom.Resources)
            );
        }

        private void AddBubbleInfo(BubbleInfo info)
        {
            State state = CurrentState;
            if (state == null)
            {
                return;
            }
            info.needRes = state.Price.Resources;
            info.incomRes = state.Incom.Resources;
            info.hero = E_PEOPLE_TYPE.E_TIME;
            info.bigSprite = state.Price.SpecialRequirementsSprite;
        }

        private void CheckProgressStartEnd(EventInfo info)
        {
            // StartInteraction receives every progress value, including the final 1.
            CurrentState.interaction.StartInteraction.Invoke(info.f);

            if (info.f >= 1f)
            {
                CurrentState.interaction.EndInteraction.Invoke();
                NextState(1);
            }
        }

        public List<State> GetStates => states;
        public virtual State CurrentState =>
            currentStateIndex >= 0 && currentStateIndex < states.Count
            ? states[currentStateIndex]
            : null;

        public virtual void NextState(int i)
        {
            // BeforStateChange listeners may change eventInfo.i, which decides how far the index
            // moves.
            EventInfo eventInfo = new EventInfo
            {
                i = 1
            };

            self.BeforStateChange.Invoke(eventInfo);
            currentStateIndex += eventInfo.i;
            // Example: with 3 states and CycleIndex -1, advancing from index 2 gives 3, which
            // wraps to -1, so CurrentState becomes null.
            if (currentStateIndex >= states.Count)
            {
                currentStateIndex = CycleIndex;
                self.OnObjectStagesComplete.Invoke(new EventInfo());
            }
            // OnStateChange listeners receive the new index in i, which IconController uses to
            // pick its sprites.
            eventInfo.i = currentStateIndex;
            self.OnStateChange.Invoke(eventInfo);
        }

        internal void CheckAndPayPrice(EventInfo info)
        {
            if (!info.isAllTrue)
            {
                return;
            }
            // A state with a special requirements sprite cannot be paid by clicking; otherwise the
            // outcome depends on PayPrice.
            var canPay = !CurrentState.Price.SpecialRequirementsSprite;
            canPay = canPay && CLevelController.Instance.PayPrice(CurrentState.Price.Resources);
            
            // Clearing isAllTrue tells later listeners on the same event that the interaction
            // failed.
            info.isAllTrue &= canPay;

            if (!canPay)
                OnFailToMatchObjectStageRequirements();
        }

        private void OnFailToMatchObjectStageRequirements() {
            CLevelController.Instance.Bubble.NeedResourcesSound();
            CLevelController.Instance.Bubble.ShowDeficit();
        }

        internal void CancelInteraction()
        {
            SoundManager.ButtonClick();
            // Returns the current state's price to the level.
            CLevelController.Instance.AddResource(CurrentState.Price.Resources, transform.position, false);
        }
    }
}
