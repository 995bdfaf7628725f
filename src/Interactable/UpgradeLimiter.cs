/*
 * Trims the sibling StateController's state list to a base count plus the owned upgrades of one
 * type. It then appends FinalState or merges FinalState's income into the last kept state, and
 * removes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Interactable
{
    public class UpgradeLimiter : ObjectComponent
    {
        [SerializeField] private bool IsAddFinalState = true;
        [SerializeField] private int BaseLevelCount = 1;
        [SerializeField] private game.E_UPGRADE_TYPE type = default;
        [SerializeField] private State FinalState = default;

        public override void OnStartObject()
        {
            int totalCount = BaseLevelCount + game.CLevelConfig.Instance.GetUprgadeCountByType(type);
            List<State> states = GetComponent<StateController>().GetStates;
            // Example: a base of 1 with 2 upgrades keeps the first 3 states; a list that is
            // already shorter is left whole.
            if (states.Count >= totalCount)
                states.RemoveRange(totalCount, states.Count - totalCount);
            if (IsAddFinalState)
                states.Add(FinalState);
            else
                states[states.Count - 1].Incom.Resources += FinalState.Incom.Resources;
            // If nothing but the appended FinalState remains, progress 1 completes the current
            // state at once.
            if (states.Count <= (IsAddFinalState ? 1 : 0))
                GetComponent<InteractableObject>().StageProgress(1);
            // The component is destroyed after one run, so the trim cannot repeat.
            Destroy(this);
        }

        public game.ResourceList GetIncomResources()
        {
            return FinalState.Incom.Resources.Copy();
        }
    }
}
