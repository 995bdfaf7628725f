/*
 * Tracks a level's objectives and shows them as text lines. Awake takes the objectives from
 * CLevelConfig, fills in any need_count left negative by counting scene objects or their incoming
 * resources, and subscribes to resource changes. The UpdateReadyInfo overloads recompute how many
 * items remain, mark objectives ready and rewrite the text. Once every objective is ready, the
 * level is set complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// An objective either counts objects named object_name at object_stage or, when the name is
    /// empty, counts the resource keyed by inventory_name. A need_count below 0 asks Awake to
    /// compute it, current_count holds how many remain, and the #p in dict_text is replaced by a
    /// count.
    /// </summary>
    [Serializable]
    public class CObective
    {
        public string object_name = "";
        public Sprite inventory_name;
        public string object_stage = "";
        public int need_count = -1;
        [HideInInspector]public string dict_text = "";

        public int current_count;
        public bool ready;
    }
    public class CObjectivesController : MonoBehaviour
    {
        public List<CObective> objectives;
        public List<Text> objectives_text;
        public bool isShowAfterReady = true;
        public bool isDecreaseCount = false;
        public AudioClip TaskReady;
        
        private AudioSource audioSource;
        
        private void Awake()
        {
            // The level title is set before the config check, so it is filled even when there are
            // no objectives.
            transform.Find("level_number_text").GetComponent<Text>().text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            
            audioSource = gameObject.AddComponent<AudioSource>();
            
            // Without a level config, the inspector list is kept but nothing is subscribed or
            // written.
            if (!CLevelConfig.Instance || CLevelConfig.Instance.objectives == null)
                return;
            
            objectives = CLevelConfig.Instance.objectives;

            InteractableObject[] interacts = FindObjectsOfType<InteractableObject>();

            foreach (var objective in objectives)
            {   
                if (objective.need_count < 0)
                {
                    objective.need_count = 0;

                    // A named objective needs one of each matching interactable; three objects
                    // named Well give a need_count of 3.
                    if (objective.object_name != "")
                    {
                        foreach (var interact in interacts)
                        {
                            if (interact.Name == objective.object_name)
                            {
                                objective.need_count++;
                            }
                        }
                    }
                    else
                    {
                        // A resource objective sums that resource over every state's incoming
                        // resources on every interactable, plus the incoming resources of an
                        // UpgradeLimiter where one is present.
                        foreach (var interact in interacts)
                        {
                            foreach (var s in interact.GetComponent<StateController>().GetStates)
                            {
                                objective.need_count += s.Incom.Resources[objective.inventory_name];
                            }

                            UpgradeLimiter upgrade = interact.GetComponent<UpgradeLimiter>();
                            if (upgrade)
                            {
                                objective.need_count += upgrade.GetIncomResources()[objective.inventory_name];
                            }
                        }
                    }
                }

                objective.current_count = objective.need_count;
            }
            #region Walkthrough
            
            // In the editor only, writes the computed counts into the level's walkthrough asset if
            // one exists.
            if (Application.isEditor)
            {
                var item = Resources.Load<WalkthroughItem>($"Walkthroughs/Level{GameController.CurrentLevelNumber}");
                
                if (item != null)
                {
                    item.LevelObjectives = objectives.Select(o => o.current_count.ToString()).ToList();

                    item.ApplyModifiedProperties();
                }
            }
            
            #endregion

            for (int i = 0; i < objectives.Count; i++)
            {
                // Objective text is looked up by level and list index, so the objectives must stay
                // in the same order as their texts.
                objectives[i].dict_text = "        " + TextReplaceController.GetRawObjective(GameController.CurrentLevelNumber, i);
            }
            
            
            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateReadyInfo);

            for (int i = 0; i < objectives_text.Count; i++)
            {
                objectives_text[i].text = "";
            }

            RewriteAllObjectives();
        }

        public void UpdateReadyInfo(string UpdateObjectName){
            bool isUpdateObjectives = false;
            for(int i = 0; i < objectives.Count; i++) {
                CObective objective = objectives[i];
                // Only objectives that track the changed name and are not yet ready are
                // recomputed, and ready ones are never reopened. For example, need 5 with 2
                // counted by the level controller leaves 3.
                if(!objective.ready && !string.IsNullOrEmpty(objective.object_name) &&  UpdateObjectName == objective.object_name) {
                    int curCount = CLevelController.Instance.GetObjectCount(objective.object_name, objective.object_stage);

                    isUpdateObjectives |= (objective.current_count != objective.need_count - curCount);
                    objective.current_count = objective.need_count - curCount;

                    if(objective.current_count <= 0) {
                        objective.ready = true;
                        CompleteObjective(i);
                    }
                }
            }
            if(isUpdateObjectives) {
                RewriteAllObjectives();
            }
        }

        public void UpdateReadyInfo()
        {
            bool isUpdateObjectives = false;
            for(int i = 0; i < objectives.Count; i++) {
                CObective objective = objectives[i];
                // Testing the Sprite as a bool is Unity's null check, so only resource objectives
                // are handled here.
                if(!objective.ready && objective.inventory_name) {
                    int curCount = CLevelController.Instance.GetInventoryObjectCount(objective.inventory_name);

                    isUpdateObjectives|=(objective.current_count != objective.need_count - curCount);
                    objective.current_count = objective.need_count - curCount;

                    if(objective.current_count <= 0) {
                        objective.ready = true;
                        CompleteObjective(i);
                    }
                }
            }
            if(isUpdateObjectives) {
                RewriteAllObjectives();
            }
        }

        private void RewriteAllObjectives()
        {
            int j = 0;
            // j counts shown slots separately from i, so hidden ready objectives leave no gap. If
            // A is ready, B is not, and ready objectives are hidden, B goes to slot 0. The number
            // shown is the remaining count when isDecreaseCount is set, otherwise the total.
            for(int i = 0; i < objectives.Count && j < objectives_text.Count; i++) {
                if (isShowAfterReady || !objectives[i].ready)
                {
                    int count = isDecreaseCount ? objectives[i].current_count : objectives[i].need_count;
                    objectives_text[j].text = objectives[i].dict_text.Replace("#p", TextReplaceController.GetCulturedNumber(count));
                    j++;
                }
            }

            // When ready objectives are hidden, the slots past the shown ones are switched off,
            // and nothing here switches them back on.
            if (!isShowAfterReady)
            {
                for (; j < objectives_text.Count; j++)
                {
                    objectives_text[j].gameObject.SetActive(false);
                }
            }
        }

        private void CompleteObjective(int i) {
            // The check mark is the text's first child. Slot i matches objective i only while
            // ready objectives stay shown, because only then is no slot skipped.
            if(isShowAfterReady)
                objectives_text[i].transform.GetChild(0).gameObject.SetActive(true);
            if (TaskReady)
            {
                SoundManager.StartSound(this, audioSource, TaskReady, 0);
            }
            
            // The level completes once the number of ready objectives reaches the list size.
            int count = objectives.Count(obj => obj.ready);
            if (count >= objectives.Count) {
                CLevelController.Instance.SetLevelComplete();
            }
        }
            
    }
}
