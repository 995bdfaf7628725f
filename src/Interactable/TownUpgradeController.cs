/*
 * Restores and saves a town building's upgrade level. OnStartObject trims states outside collector
 * mode, unlocks clicks by level medal, replays the saved number of upgrades, and adds that number
 * to the shared town achievement property. Each later state change raises the saved index and the
 * achievement progress.
 */
using UnityEngine;
using System.Linq;
using game;

namespace Interactable
{
    public class TownUpgradeController : ObjectComponent
    {
        [SerializeField]
        private int blockLevel;

        [SerializeField]
        private string upgradeKey;

        private const string AchivmentName = "ach_town";

        private int _curentStateIndex = 0;

        private void Awake()
        {
            // The town achievement property is set to 0 here; OnStartObject then adds this
            // building's saved index to it.
            ProfileManager.SetProperty(AchivmentName, 0);
        }

        private void OnValidate()
        {
            // Default save key from the object name, e.g. an object named Mill gets Town_Mill.
            if(string.IsNullOrEmpty(upgradeKey))
                upgradeKey = "Town_" + name;
        }

        public override void OnStartObject()
        {
            var self = GetComponent<InteractableObject>();
            if (!game.GameController.IsCollectorMode)
            {
                // Outside collector mode only one state, the fourth (index 3), is removed when
                // more than three exist.
                var count = 3;
                var states = self.stateController.GetStates;
                if (states.Count > count)
                    states.RemoveAt(count);
            }

            var isClickActive = GameController.IsMapCheats || blockLevel <= 0 || ProfileManager.GetLevelMedal(blockLevel) > 0;
            GetComponent<InteractionController>().IsClickActive = isClickActive;
            // Cuts the title at its first newline, dropping any lock note added before.
            if (self.NameTitle.Contains('\n'))
            {
                self.NameTitle = self.NameTitle.Remove(self.NameTitle.IndexOf('\n'));
            }

            if (!isClickActive)
            {
                self.NameTitle += "\r\n" + TextReplaceController.GetTextWithParameter("AfterLevel", blockLevel);
            }

            _curentStateIndex = ProfileManager.GetProperty(upgradeKey);
            ProfileManager.SetProperty(AchivmentName, _curentStateIndex + ProfileManager.GetProperty(AchivmentName));
            
            // Saved upgrades are replayed before the change listener is added, so they are not
            // counted or saved again; a failed payment is only logged and the stage still
            // advances.
            for (int i = 0; i < _curentStateIndex; i++)
            {
                if (!CLevelController.Instance.PayPrice(self.stateController.CurrentState.Price.Resources))
                {
                    Debug.Log("Not enoth stars " + self.name);
                }
                self.StageProgress(1);
            }

            self.OnStateChange.AddListener(OnStateChange);
        }

        private void OnStateChange(EventInfo info)
        {
            // Each live upgrade raises the index, adds one achievement step and saves both.
            _curentStateIndex++;
            CInGameAwards.Instance.AddProgress(AchivmentName, 1);
            ProfileManager.SetProperty(upgradeKey, _curentStateIndex);
            CInGameAwards.Instance.SaveResults();
        }
    }
}
