/*
 * Records and toggles the InteractionControllers and BuildingWorkerControllers under one parent
 * object. SaveObjectsStates fills two index-matched lists from the direct children.
 * DeactivateSavedObjects and ActivateSavedObjects act on those lists, so saving must happen first.
 * SetActiveResourceGivers works the same way for generators: a call with false records which were
 * active and hides them all, and a later call with true restores that record by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class InteractableObjectsCooperator : MonoBehaviour
    {
        List<bool> savedObjectsStates;
        List<InteractionController> interactionControllers;
        void Start()
        {
        }

        public List<InteractionController> GetInteractableObjects()
        {
            // Includes controllers on this object itself and on all descendants, not just direct
            // children.
            var list = GetComponentsInChildren<InteractionController>().ToList();
            Debug.Log(list.Count);
            return list;
        }
        public void SaveObjectsStates(Transform noSaveObject)
        {
            savedObjectsStates = new List<bool>();
            interactionControllers = new List<InteractionController>();
            // Only direct children are visited. Each one that has an InteractionController must
            // also have a Collider2D.
            for (int i = 0; i < transform.childCount; i++)
            {
                var t = transform.GetChild(i);
                if (t == noSaveObject) continue;

                var com = t.GetComponent<InteractionController>();
                if (com != null)
                {
                    // The flag is read from the collider first, since OnStartObject enables it.
                    savedObjectsStates.Add(!t.GetComponent<Collider2D>().enabled);
                    com.OnStartObject();
                    interactionControllers.Add(com);
                }
            }
        }

        public void ActivateSavedObjects()
        {
            // Entries line up by index with interactionControllers, since both lists are appended
            // together.
            for (int i = 0; i < savedObjectsStates.Count; i++)
            {
                interactionControllers[i].IsInteractionDisabled = savedObjectsStates[i];
                interactionControllers[i].self.StartupInteraction.Invoke();
            }
        }

        public void DeactivateSavedObjects()
        {
            foreach (var controller in interactionControllers)
            {
                controller.IsInteractionDisabled = true;
            }

            Debug.Log("objects deactivated");
        }

        List<bool> generatorsWasActive = new List<bool>();

        public void SetActiveResourceGivers(bool flag)
        {
            // Restoring without a record does nothing.
            if (flag && generatorsWasActive.Count == 0) return;
            if (!flag) generatorsWasActive.Clear();
            // includeInactive is true, so generators hidden by an earlier call are found again, in
            // the order that indexes the record.
            var generators = GetComponentsInChildren<BuildingWorkerController>(true);
            for (int i = 0; i < generators.Length; i++)
            {
                if (flag)
                {
                    // The record is not cleared here, so another call with true replays it.
                    generators[i].gameObject.SetActive(generatorsWasActive[i]);
                    if (generatorsWasActive[i]) generators[i].StartWork();
                }
                else
                {
                    generators[i].CancelInteraction();
                    generators[i].CancelInteraction();
                    generatorsWasActive.Add(generators[i].isActiveAndEnabled);
                    generators[i].gameObject.SetActive(flag);
                }
            }
        }
    }
}
