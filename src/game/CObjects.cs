/*
 * Serializable data for an object's stages, each with price, income, required workers, work time,
 * an optional completion sprite and an interaction, plus a config that tracks the current stage by
 * a 1-based number.
 */
using System;
using System.Collections.Generic;
using Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    [Serializable]
    public class Stage
    {
        public string StageName;

        [Header("Price & Income")]
        public StagePrice Price;
        public StageIncom Incom;

        [Header("Workers")]
        public List<RequiredWorker> RequiredWorkers;
        public float WorkTime;

        [Header("Stage Sprite")]
        [Tooltip("If set, this sprite would be set after stage completion")]
        public Sprite StageSprite = null;
        
        [Header("Interaction")]
        public Interaction interaction;
        
    }

    [Serializable]
    public class CObjectConfig
    {
        /// <summary>
        /// Value 1 selects stages[0]; 0, or anything past the end of the list, means there is no
        /// current stage.
        /// </summary>
        public int current_stage = 1;
        public List<Stage> stages = new()
        {
            new()
        };

        public UnityEvent DefaultInteraction;

        public Stage GetStageByName(string _name)
        {
            return stages.Find(stage => stage.StageName == _name);
        }

        public void SetStageByName(string _name)
        {
            // An unknown name leaves current_stage as it was; a match at index 2 sets it to 3.
            int index = stages.FindIndex(stage => stage.StageName == _name);
            if (index >= 0)
            {
                current_stage = index + 1;
            }
        }

        public Stage GetCurrentStage()
        {
            if (current_stage <= 0 || current_stage > stages.Count)
                return null;
            return stages[current_stage - 1];
        }

    }

    /// <summary>
    /// A concrete subclass lets Unity serialize an event that takes a float.
    /// </summary>
    [Serializable]
    public class UnityEventFloat : UnityEvent<float> { }
}
