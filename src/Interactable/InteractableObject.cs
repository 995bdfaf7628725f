/*
 * Hub component of an interactable map object. It owns the events that its sibling controllers and
 * child components hook into, and routes clicks, progress and state changes through them. Awake
 * wires a click so that the worker check, price payment, click animation and worker targeting run
 * in that order on one shared EventInfo. OnLevelStart places the object on the waypoint grid and
 * starts every controller and ObjectComponent on itself and its direct children. The current state
 * comes from the StateController, and null means no further stages.
 */
using System;
using System.Linq;
using UnityEngine;
using game;
using UnityEngine.Events;

namespace Interactable
{
    public class InteractableObject: MonoBehaviour
    {
        [Serializable]
        internal class BubbleInfoEvent: UnityEvent<BubbleInfo>
        {
        }
        
        [Serializable]
        internal class InteractableObjectEvent: UnityEvent<EventInfo>
        {
        }

        [SerializeField] internal UnityEvent StartupInteraction = new UnityEvent();
        [SerializeField] internal UnityEvent OnContinue = new UnityEvent();
        [HideInInspector] internal BubbleInfoEvent OnBubbleInfoUpdate = new BubbleInfoEvent();
        
        //Object specific event
        [HideInInspector] internal InteractableObjectEvent OnHandleInteraction = new InteractableObjectEvent();
        [HideInInspector] internal InteractableObjectEvent OnResetObject = new InteractableObjectEvent();
        [HideInInspector] internal InteractableObjectEvent OnStateProgress = new InteractableObjectEvent();
        [HideInInspector] internal InteractableObjectEvent OnStateChange = new InteractableObjectEvent();
        [HideInInspector] internal InteractableObjectEvent BeforStateChange = new InteractableObjectEvent();
        
        [HideInInspector] internal InteractableObjectEvent OnObjectStagesComplete = new InteractableObjectEvent();

        [SerializeField] private int dangerWeight = 1;

        public string Name = default;
        [SerializeField] private string nameTitle = default;
        public string NameTitle
        {
            get
            {
                return TextReplaceController.GetTextByKey(nameTitle);
            }
            set
            {
                nameTitle = value;
            }
        }
        
        public Point PlacePos = default;

        internal HitImage mainImage;
        internal StateController stateController;
        internal WorkerController workerController;

        public bool IsWorkInProgress => workerController.IsWorkInProgress;
        //just for Level objects
        public int DangerWeight
        {
            // Only objects that still have a current state add danger; a finished object with no
            // state counts as 0.
            get => CurrentState != null
                ? dangerWeight
                : 0;
            set
            {
                // Setting the weight makes the level recompute total danger at once.
                dangerWeight = value;
                CLevelController.Instance.ChangeDanger();
            }
        }

        public void HandleInteraction()
        {
            // No current state means no further stages, so clicks are ignored.
            if (CurrentState == null)
            {
                return;
            }

            // A fresh EventInfo starts with isAllTrue set. A listener that clears it stops
            // CheckAndPayPrice from charging.
            EventInfo eventInfo = new EventInfo();
            this.OnHandleInteraction.Invoke(eventInfo);
        }

        public void ResetObject()
        {
            this.OnResetObject.Invoke(new EventInfo());
        }

        internal State CurrentState => stateController.CurrentState;

        public bool IsWorkTarget => workerController.IsWorkTarget;

        #region Methods

        /// <summary>
        /// Progress travels in f. When f reaches 1, StateController advances the state, and
        /// IconController and the main image update their displays from the same value.
        /// </summary>
        public void StageProgress(float progress)
        {
            this.OnStateProgress.Invoke(new EventInfo
                {
                    f = progress
                }
            );
        }

        #endregion

        private void Awake()
        {
            mainImage = GetComponentInChildren<HitImage>();
            stateController = GetComponent<StateController>();
            workerController = GetComponent<WorkerController>();


            // Listener order matters because all four share one EventInfo. The worker check runs
            // before payment, and the worker target is added last.
            OnHandleInteraction.AddListener(workerController.CheckWorkerInteraction);
            OnHandleInteraction.AddListener(stateController.CheckAndPayPrice);
            OnHandleInteraction.AddListener(i => mainImage.OnClickAnimation(i));
            OnHandleInteraction.AddListener(workerController.AddWorkerTarget);

            OnStateChange.AddListener(i => CLevelController.Instance.OnObjectStageChange(this));
            OnStateProgress.AddListener(i => mainImage.StateProgress(i));
            OnStateChange.AddListener(i => mainImage.NextState(i));
        }

        public void Continue() {
            OnContinue.Invoke();
        }

        internal void StartAlarm()
        {
            mainImage.Highlight(Color.white);
            mainImage.JumpEffect();
        }
        
        public void OnLevelStart()
        {
            // A PlacePos that is already set means SetPositionToPoint has run, so placement and
            // listener wiring happen only once.
            if (PlacePos != null) {
                return;
            }
            gameObject.SetActive(true);
            SetPositionToPoint();
            OnBubbleInfoUpdate.AddListener(AddBubbleInfo);
            
            // The worker and state controllers start before the other ObjectComponents, so
            // components such as UpgradeLimiter see a started StateController.
            workerController.OnStartObject();
            stateController.OnStartObject();
            GetComponent<InteractionController>().OnStartObject();
            // This loop and the next cover only this object and its direct children; grandchildren
            // are not started here.
            GetComponents<ObjectComponent>().ToList().ForEach(c => c.OnStartObject());
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponents<ObjectComponent>().ToList().ForEach(c => c.OnStartObject());
            }

            StartupInteraction.Invoke();

            // This listener is registered after start-up, so a stage completion triggered during
            // start does not reach ChangeDanger.
            OnObjectStagesComplete.AddListener(ChangeDanger);
        }

        public void SetPositionToPoint() {
            PlacePos = CWaypoints.Instance.GetNearPoint(transform.position);
            // Objects with zero danger weight are not registered on their waypoint.
            if (dangerWeight != 0)
            {
                PlacePos.AddObject(this);
            }
        }

        private void AddBubbleInfo(BubbleInfo info) {
            info.title = NameTitle;
            info.position = this.mainImage.transform.position;
        }

        private void ChangeDanger(EventInfo info)
        {
            // Danger is recomputed only when completion left no current state, that is, when
            // CycleIndex did not point back into the list.
            if (CurrentState == null && dangerWeight != 0)
            {
                CLevelController.Instance.ChangeDanger();
            }
        }
    }
}
