/*
 * Two worker controllers for interactable objects. BuildingWorkerController runs a building with
 * several worker slots: CheckWorkerInteraction and AddWorkerTarget call one worker per slot
 * through the unit controller, StartWorking counts arrivals, and the WorkInProgress coroutine
 * advances only while at least one worker has arrived. CallWorkerCount (workers called) and
 * ArrivedWorkersCount (workers arrived) are shared by every method and also drive the slot icons
 * and Click. ClickerWorkerController turns player clicks into state progress and refuses worker
 * interaction.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class BuildingWorkerController : WorkerController
    {
        /// <summary>
        /// Number of worker slots; OnStartObject builds one icon per slot from this value.
        /// </summary>
        [SerializeField]
        private int MaxWorkerCount = 1;
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnWorkEnd = new UnityEngine.Events.UnityEvent();
        /// <summary>
        /// Cycles left before the building shuts down. It is decremented per cycle and only exactly
        /// 0 stops it, so the default -1 goes to -2, -3 and never stops, while 2 allows two cycles.
        /// </summary>
        [SerializeField]
        private int CountLimit = -1;

        /// <summary>
        /// One icon per slot, index matching the slot; entry 0 is the template each Upgrade clones.
        /// </summary>
        private List<SpriteRenderer> WorkersIcons = new List<SpriteRenderer>();
        /// <summary>
        /// Highest arrived count seen, restored by StartWorkingWithMaxArrivedWorkerCount.
        /// </summary>
        private int maxArrivedWorkersCount;
        /// <summary>
        /// Workers called so far; also the RequiredWorkers index used for the next call.
        /// </summary>
        private int CallWorkerCount;
        public Animator animator { get; set; }

        private UnityEngine.Collider2D Collider2D;

        internal override void OnStartObject()
        {
            base.OnStartObject();
            WorkersIcons.Add(self.mainImage.transform.Find("WorkerIcon").GetComponent<SpriteRenderer>());
            // Resets to 1 and upgrades back so each extra slot gets a cloned icon, e.g. 3 gives
            // two Upgrade calls and three icons.
            var max = MaxWorkerCount;
            MaxWorkerCount = 1;
            while (max > MaxWorkerCount)
            {
                Upgrade();
            }
            Update();
            Collider2D = GetComponent<UnityEngine.Collider2D>();
        }
        protected override void ResetArrivedWorkers()
        {
            // No increment: the loop ends only as CancelInteraction lowers the arrived count on
            // each pass.
            for (int i = 0; i < arrivedWorkersCount;)
            {
                CancelInteraction();
            }
        }
        internal override void AddBubbleInfo(BubbleInfo info)
        {
            base.AddBubbleInfo(info);
            info.needWorkers[info.needWorkers.GetFirstResource()] = MaxWorkerCount;
        }

        public void Upgrade()
        {
            // Each clone sits 0.5 units right of the last icon, matching Click's 0.5-unit slots,
            // and at a lower z by 0.01 times the current icon count, so later icons layer over
            // earlier ones.
            var icon = Instantiate(WorkersIcons[0], WorkersIcons[0].transform.parent);
            var X = 0.5f;
            var Z = -0.01f * WorkersIcons.Count;
            icon.transform.localPosition = WorkersIcons[WorkersIcons.Count - 1].transform.localPosition + new Vector3(X, 0, Z);
            WorkersIcons.Add(icon);
            MaxWorkerCount++;
            Update();
        }
        internal override void CheckWorkerInteraction(EventInfo info)
        {
            // Skips when an earlier check already failed; otherwise ANDs in this check and reports
            // the object unreachable on failure.
            if (!info.isAllTrue)
                return;
            var result = IsNextWorkerCanCame();
            info.isAllTrue &= result;
            if (!result)
            {
                OnObjectUnreachable();
            }
        }
        internal override void AddWorkerTarget(EventInfo info)
        {
            if (!info.isAllTrue)
                return;
            // The offset index is the slot number before incrementing, so the first called worker
            // gets 0, the second 1.
            workersOffsetIndex = CallWorkerCount;
            CUnitController.Instance.AddWorkerTarget(this, self.CurrentState.RequiredWorkers[CallWorkerCount].workerType, true);
            CallWorkerCount++;
        }
        /// <summary>
        /// False once every slot has been called; otherwise asks whether a hero of the next slot's
        /// type can reach the place, with a bad-click sound on failure. RequiredWorkers needs an
        /// entry for each index below MaxWorkerCount.
        /// </summary>
        internal bool IsNextWorkerCanCame(bool isAlarm = true)
        {
            if (MaxWorkerCount <= CallWorkerCount)
                return false; 
            var w = self.CurrentState.RequiredWorkers[CallWorkerCount];
            var result = CUnitController.Instance.HeroCanCame(w.workerType, self.PlacePos, isAlarm);
            if (!result)
            {
                CLevelController.Instance.Bubble.BadClickSound();
            }
            return result;
        }

        public void StartWorking()
        {
            ArrivedWorkersCount++;
            // Tracks the peak number of arrived workers.
            if (ArrivedWorkersCount > maxArrivedWorkersCount)
            {
                maxArrivedWorkersCount = arrivedWorkersCount;
            }
            if (animator != null)
            {
                animator.SetFloat("Speed", 1);
            }
            // Only the first arrival starts the coroutine; later ones just raise the count it
            // waits on.
            if (IsWorkInProgress == false)
            {
                StartWork();
            }
        }
        public void StartWorkingWithMaxArrivedWorkerCount()
        {
            StartWorking();
            // E.g. a peak of 3 and no workers now: StartWorking makes 1, then this sets 3.
            ArrivedWorkersCount = maxArrivedWorkersCount;
        }
        public override void StartWorking(IUniversalWorker worker)
        {
            var required = self.CurrentState.RequiredWorkers;
            // Takes the first free entry of a matching type; with none free the arrival is not
            // counted.
            var i = required.FindIndex(w => w.Worker == null && CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));
            if (i < 0)
                return;
            var info = required[i];
            info.Worker = worker;
            required[i] = info;
            worker.SetWorkAnimation(info.Animation, self.CurrentState.WorkTime);
            StartWorking();
        }
        public override void CancelInteraction()
        {
            var required = self.CurrentState.RequiredWorkers;
            // With no arrived worker nothing changes, so a called worker still on the way is not
            // uncalled here.
            if (ArrivedWorkersCount <= 0)
                return;
            ArrivedWorkersCount--;

            if (animator != null)
            {
                animator.SetFloat("Speed", 0);
            }
            CallWorkerCount--;
            // Frees the entry at the new arrived count; arrivals counted through the parameterless
            // StartWorking leave it null and end here.
            var info = required[ArrivedWorkersCount];
            if (info.Worker == null)
            {
                return;
            }
            info.Worker.StopWorking(this, 0);
            info.Worker = null;
            required[ArrivedWorkersCount] = info;
        }

        protected override IEnumerator WorkInProgress()
        {
            float workTime = self.CurrentState.WorkTime;

            // t rises by deltaTime / WorkTime per frame, so WorkTime 4 reaches 1 after about 4
            // staffed seconds; the inner wait freezes progress while nobody has arrived. A
            // WorkTime of 0 makes the step infinite and ends the loop after one frame.
            for (float t = 0; t < 1; t += Time.deltaTime / workTime)
            {
                self.OnStateProgress.Invoke(new EventInfo { f = t });
                yield return null;
                while (ArrivedWorkersCount <= 0)
                {
                    yield return null;
                }
            }
            self.OnStateProgress.Invoke(new EventInfo { f = 1 });
            CountLimit--;
            // Any value other than exactly 0 after the decrement repeats through OnWorkEnd; 0
            // removes the target, releases all arrived workers, clears calls and hides the object.
            if (CountLimit != 0)
            {
                OnWorkEnd.Invoke();
            }
            else
            {
                CUnitController.Instance.RemoveWorkerTarget(this);
                for (int i = ArrivedWorkersCount; i > 0; i--)
                {
                    CancelInteraction();
                }
                CallWorkerCount = 0;
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Unity also calls this every frame. Called slots show their icon, opaque once the worker
        /// has arrived and fully transparent while still on the way.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < MaxWorkerCount; i++)
            {
                Color c = i < ArrivedWorkersCount ?
                    new Color(0.5f, 0.5f, 0.5f, 1f) :
                    new Color(0.5f, 0.5f, 0.5f, 0f)
                    ;
                WorkersIcons[i].enabled = i < CallWorkerCount;
                WorkersIcons[i].color = c;
            }
        }
        public void Click()
        {
            // Slot index from the mouse's world x relative to the collider's left edge in 0.5-unit
            // steps, e.g. 1.2 units in gives floor(2.4) = slot 2.
            var index = Mathf.FloorToInt((UnityEngine.Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition).x - Collider2D.bounds.min.x) / 0.5f);
            if (index >= MaxWorkerCount)
                return;
            // A click on an arrived slot releases the last arrived worker, not necessarily that
            // slot; any other slot within range requests one more worker.
            if (ArrivedWorkersCount > index)
            {
                CancelInteraction();
            }
            else
            {
                self.HandleInteraction();
            }
        }
        public void HilightWorkers()
        {
            if (ArrivedWorkersCount > 0)
            {
                self.StartAlarm();
            }
        }
    }


    /// <summary>
    /// Progress comes from clicks, not workers: CheckWorkerInteraction always fails, so no worker
    /// is called.
    /// </summary>
    public class ClickerWorkerController : WorkerController
    {
        int ClickCount;
        protected int clickLeft;
        protected ParticleSystem ClickFX;

        internal override void OnStartObject()
        {
            base.OnStartObject();
            // Requires a child named ClickFX with a ParticleSystem.
            ClickFX = transform.Find("ClickFX").GetComponent<ParticleSystem>();
        }
        internal override void AddBubbleInfo(BubbleInfo info)
        {
            base.AddBubbleInfo(info);
        }
        internal override void CheckWorkerInteraction(EventInfo info)
        {
            info.isAllTrue = false;
        }
        internal override void AddWorkerTarget(EventInfo info)
        {

        }
        public override void StartWorking(IUniversalWorker worker)
        {

        }
        public override void CancelInteraction()
        {

        }
        public void OnClick()
        {
            if (self.CurrentState == null)
                return;
            if(self.CurrentState.Price.SpecialRequirementsSprite != null)
                return;
            // The price is paid only on the first click of a cycle; if it cannot be paid the click
            // does nothing.
            if (ClickCount == 0 && !CLevelController.Instance.PayPrice(self.CurrentState.Price.Resources))
            {
                return;
            }
            if (ClickCount == 0)
                self.OnBubbleInfoUpdate.AddListener(BlockBubble);
            ClickCount++;

            // A cycle needs WorkTime + 1 clicks, e.g. WorkTime 4: click 1 gives 0.2, click 5 gives
            // 1, which resets the count and removes the bubble block.
            var value = ClickCount / (self.CurrentState.WorkTime + 1f);
            if (value >= 1)
            {
                value = 1;
                ClickCount = 0;
                self.OnBubbleInfoUpdate.RemoveListener(BlockBubble);
            }
            self.OnStateProgress.Invoke(new EventInfo { f = value } );
            PlayClickFX();
            // Timed work starts only after progress 1 has been reported.
            if(value >= 1)
                TryStartTimeWork();
        }
        /// <summary>
        /// While a click cycle is under way, sets the bubble info's deltaTime to 100000.
        /// </summary>
        protected virtual void BlockBubble(BubbleInfo Info)
        {
            Info.deltaTime = 100000;
        }
        protected void PlayClickFX()
        {
            ClickFX.Play();
        }
        public override Vector3 GetWorkersOffset()
        {
            return Vector3.zero;
        }
    } 
}
