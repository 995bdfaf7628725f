/*
 * Holds an ordered list of stages and a one-based current_stage cursor. Stage names are matched to
 * list positions, and GetCurrentStage returns null when the cursor is zero, negative or past the
 * end.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine.Events;

namespace Interactable
{
    [Serializable]
    public class CObjectConfig
    {
        public UnityEvent DefaultInteraction;
        public int current_stage = 1;
        public List<Stage> stages = new List<Stage> { new Stage() };

        public Stage GetStageByName(string _name)
        {
            return stages.Find(stage => stage.StageName == _name);
        }

        public void SetStageByName(string _name)
        {
            int index = stages.FindIndex(stage => stage.StageName == _name);
            if (index >= 0)
            {
                // The cursor is one-based, so a name found at index 0 sets current_stage to 1. An
                // unknown name leaves the cursor unchanged.
                current_stage = index + 1;
            }
        }

        public Stage GetCurrentStage()
        {
            if (current_stage <= 0 || current_stage > stages.Count)
            {
                return null;
            }
            return stages[current_stage - 1];
        }
    }
}
