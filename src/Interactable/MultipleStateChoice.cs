/*
 * Lets the player choose one of several Cases for the state named OverrideStateName. At start that
 * state becomes TargetState and its data is saved into CopyTargetState. ShowBuildingPanel either
 * performs a normal interaction or opens a panel with one bubble per case; Choice overrides the
 * target state with the picked case and starts the interaction. When any case's interaction ends,
 * or the choice yields no work target, the target state is restored from the copy one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class MultipleStateChoice : ObjectComponent, game.IBuildingPanelUser
    {
        [SerializeField]
        private string OverrideStateName = "override";
        [SerializeField]
        public List<State> Cases = new List<State>();
        [SerializeField]
        private bool isIncomShow;
        State TargetState;
        State CopyTargetState = new State();
        InteractableObject self;
        /// <summary>
        /// Makes SetCheapestPriceToTargetState act at most once.
        /// </summary>
        bool targetStateCorrected = false;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            foreach (var state in GetComponent<StateController>().GetStates)
            {
                if (state.StateName == OverrideStateName)
                {
                    TargetState = state;
                    CopyTargetState.OverrideState(TargetState);
                    break;
                }
            }
            foreach (var c in Cases)
            {
                // Whenever any case's interaction ends, the target state is restored from the
                // saved copy.
                c.interaction.EndInteraction.AddListener(()=> StartCoroutine(OnTargetStateEnd()));
            }
        }
        public void SetCheapestPriceToTargetState()
        {
            // Sets the target state's first price value to the lowest first price among the cases;
            // skipped without a target state or after the first run.
            if (TargetState == null || targetStateCorrected)
                return;
            targetStateCorrected = true;
            TargetState.Price.Resources.SetFirstValuse(GetCheapestPrice());
        }

        int GetCheapestPrice()
        {
            // Start bound; with no cases it stays 10000000. E.g. cases priced 30, 20 and 50 give
            // 20.
            var price = 10000000;
            foreach (var state in Cases)
            {
                int value = state.Price.Resources.GetFirstValue();
                if (value < price)
                {
                    price = value;
                }
            }
            return price;
        }

        public void ShowBuildingPanel()
        {
            // Outside the override state a click is a normal interaction; while the object is
            // targeted or working the panel does not open.
            if(self.stateController.CurrentState.StateName != OverrideStateName)
            {
                self.HandleInteraction();
                return;
            }
            if (self.IsWorkTarget || self.IsWorkInProgress)
                return;
            // Refreshes the saved copy from the target state, so later reverts return to what it
            // holds now.
            CopyTargetState.OverrideState(TargetState);
            var infos = new List<game.BubbleInfo>();
            foreach(var c in Cases)
            {
                // Each bubble's sprite is the case's first income or first price resource, per
                // isIncomShow.
                var s = isIncomShow ? c.Incom.Resources.GetFirstResource() :  c.Price.Resources.GetFirstResource(); 
                var info = new game.BubbleInfo(game.TextReplaceController.GetTextByKey(c.StateName), transform.position + new Vector3(0, .6f), c.Price.Resources, c.Incom.Resources, game.E_PEOPLE_TYPE.E_TIME, s);
                infos.Add(info);
            }
            game.BuildingPanel.Instance.ShowPanel(infos,this);
        }
        public void Choice(int i)
        {
            TargetState.OverrideState(Cases[i]);
            // If the choice did not make the object a work target, the target state is reverted.
            if(self.CurrentState == TargetState)
            {
                self.HandleInteraction();
                if (!self.IsWorkTarget)
                {
                    RevertShowedStateToDefault();
                }
            }
        }
        public void RevertShowedStateToDefault()
        {
            StartCoroutine(OnTargetStateEnd());
        }
        internal IEnumerator OnTargetStateEnd()
        {
            // The revert happens one frame after the request.
            yield return null;
            TargetState.OverrideState(CopyTargetState);
        }
    }
}
