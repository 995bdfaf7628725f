/*
 * Spawns a worker from a prefab at a set position and sends it to a leaf waypoint added beside
 * this object. While it waits, the worker's sprite holder is attached to the object's main image,
 * and its arrival re-enables interaction. AddWorker later hands the worker over to the unit list
 * and detaches it.
 */
using UnityEngine;
using game;
using Spine.Unity;
using System.Collections;

namespace Interactable
{
    public class WorkerGenerator : ObjectComponent
    {
        [SerializeField] private CWorker WorkerPrefab = default;
        [SerializeField] private Transform GeneratePosition = default;

        InteractionController interactionConntroller;
        InteractableObject self;
        CWorker CurrentWorker;

        Point WorkerPosition;

        public override void OnStartObject()
        {
            interactionConntroller = GetComponent<InteractionController>();
            self = GetComponent<InteractableObject>();
            Vector3 nearestWaypoint = CWaypoints.Instance.GetNearPoint(transform.position).position;
            // The leaf links the object's PlacePos, set in OnLevelStart before components start,
            // with the nearest waypoint. It becomes the worker's home point.
            WorkerPosition = CWaypoints.Instance.AddLeaf(self.PlacePos, nearestWaypoint);
        }

        public void CreateWorker()
        {
            StartCoroutine(CreateWorkerCorutine());
        }

        IEnumerator CreateWorkerCorutine()
        {
            CurrentWorker = Instantiate(WorkerPrefab, GeneratePosition.position, WorkerPrefab.transform.rotation);
            CurrentWorker.IsInactive = true;
            CurrentWorker.invisible_wait_state = false;
            // Waits one frame so the instantiated worker can initialize before it is configured.
            yield return null;
            CurrentWorker.SetStateTrigger(CWorker.trigerGoToWork);
            CurrentWorker.homePoint = WorkerPosition;
            CurrentWorker.FreeMe();
            CurrentWorker.SetVisible(true);
            CurrentWorker.OnArived.AddListener(() => { 
                interactionConntroller.IsInteractionDisabled = false;
           });
            self.mainImage.AddChild(
                 CurrentWorker.GetComponentInChildren<PropertyBlockHolder>());
        }

        public void AddWorker()
        {
            CurrentWorker.AddToUnits();
            // Call this only after CreateWorker's coroutine has run, since it works on
            // CurrentWorker and then clears it.
            self.mainImage.RemoveChild(CurrentWorker.GetComponentInChildren<PropertyBlockHolder>());

            CurrentWorker = null;
        }
    }
}
