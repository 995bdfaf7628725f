/*
 * Coordinates the workers an interactable object needs for its current state.
 * CheckWorkerInteraction vetoes an interaction when the object is already targeted or working, or
 * when the required heroes can't reach it. AddWorkerTarget marks the object and asks the unit
 * controller to send each required worker type. Arriving workers fill matching empty slots through
 * StartWorking. When all slots are full, their animations start and a coroutine reports progress
 * from 0 to 1 over WorkTime. States whose first slot is the time type start that coroutine
 * directly on state change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using game;

namespace Interactable
{
    public class WorkerController : MonoBehaviour
    {
        protected InteractableObject self;

        /// <summary>
        /// Work is non-null exactly while the WorkInProgress coroutine runs, and IsWorkInProgress
        /// reads it.
        /// </summary>
        Coroutine Work;
        protected GameObject CheckMarker;

        protected int ArrivedWorkersCount;
        protected int workersOffsetIndex;

        public Point PlacePos { get { return self.PlacePos; } }

        public bool IsWorkInProgress { get { return Work != null; } }
        /// <summary>
        /// The target flag is stored as the check mark's active state. CheckMarker must therefore
        /// be created in OnStartObject before this is read or set.
        /// </summary>
        public bool IsWorkTarget
        {
            get
            {
                return CheckMarker.activeSelf;
            }
            protected set{
                CheckMarker.SetActive(value);
            }
        }

        virtual internal void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnResetObject.AddListener((EventInfo i) => StopWorkCoroutine());
            self.OnResetObject.AddListener((EventInfo i) => ResetArrivedWorkers());
            self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);

            CheckMarker = Instantiate(CLevelController.Instance.defaultCheckMark, self.transform);
            CheckMarker.transform.position = self.mainImage.transform.position + Vector3.back * 5;
            // Multiplying local x by the sign of the world x scale cancels a mirrored parent, so
            // the mark isn't drawn flipped.
            CheckMarker.transform.localScale = Vector3.Scale(CheckMarker.transform.localScale, new Vector3(Mathf.Sign(CheckMarker.transform.lossyScale.x), 1, 1));
            CheckMarker.SetActive(false);

            self.OnStateChange.AddListener(OnStateChange);
        }

        virtual internal void AddBubbleInfo(BubbleInfo info)
        {
            if (self.CurrentState == null) return;

            var needResources = new ResourceList();
            var needResourcesDeficit = new ResourceList();


            var workersByType = self.CurrentState.RequiredWorkers
                .GroupBy(w => (int)w.workerType, (t, w_s) => new { type = t, count = w_s.Count() });
            foreach (var s in workersByType)
            {
                var heroCounts = CUnitController.Instance.HeroesCounts((E_PEOPLE_TYPE)s.type);
                // diff is positive when enough heroes exist and negative otherwise. For example, 2
                // needed with 1 available gives −2 in needWorkers and a deficit of 1.
                var diff = s.count * (s.count <= heroCounts ? 1 : -1);

                if (s.count > heroCounts)
                    needResourcesDeficit.Add(CLevelController.Instance.Bubble.PeopleTypeToSprite[s.type], s.count - heroCounts);
                needResources.Add(CLevelController.Instance.Bubble.PeopleTypeToSprite[s.type], diff);
            }
            info.needWorkers = needResources;
            info.needWorkersDeficit = needResourcesDeficit;
        }

        internal int arrivedWorkersCount { get { return ArrivedWorkersCount; } }

        /*controller check requirements on self collection*/
        virtual internal void CheckWorkerInteraction(EventInfo info)
        {
            if (!info.isAllTrue)
                return;

            // Only an idle, untargeted object whose workers can all reach it passes. Otherwise
            // isAllTrue turns false for later handlers and the deficit bubble is shown.
            bool isObjectFree = !IsWorkTarget && !IsWorkInProgress;
            isObjectFree = isObjectFree && IsAllWorkerCanCame(true);
            info.isAllTrue = info.isAllTrue && isObjectFree;

            if (!isObjectFree) OnObjectUnreachable();
        }
        public void ForceSetTarget()
        {
            IsWorkTarget = true;


            // With no required workers the work starts at once, since no arrival would ever
            // trigger it.
            if (self.CurrentState.RequiredWorkers.Count <= 0)
                StartWorkInProgress();

            foreach (var w in self.CurrentState.RequiredWorkers)
                CUnitController.Instance.AddWorkerTarget(this, w.workerType, false, E_PEOPLE_TYPE.E_TIME);
        }
        /*event start after all requirements we meet*/
        virtual internal void AddWorkerTarget(EventInfo info)
        {
            if (!info.isAllTrue)
                return;

            CLevelController.Instance.Bubble.ClickSound();
            ForceSetTarget();
        }

        internal bool IsAllWorkerCanCame(bool isAlarm)
        {
            var requiredWorkers = self.CurrentState.RequiredWorkers;
            var workerTypes = new List<E_PEOPLE_TYPE>(requiredWorkers.Count);
            foreach (var desc in requiredWorkers){
                workerTypes.Add(desc.workerType);
            }

            bool res = CUnitController.Instance.HeroesCanCame(workerTypes, self.PlacePos, isAlarm);
            if (!res)
                CLevelController.Instance.Bubble.BadClickSound();
            return res;
        }

        protected void OnObjectUnreachable()
        {
            CLevelController.Instance.Bubble.BadClickSound();
            CLevelController.Instance.Bubble.ShowDeficit();
        }


        public void StartWork() { StartWorkInProgress(); }
        public virtual void StartWorking(IUniversalWorker worker)
        {
            var required = self.CurrentState.RequiredWorkers;

            // Takes the first empty slot whose type matches. A worker with no such slot is ignored
            // and not counted.
            var index = required.FindIndex(w => w.Worker == null && CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));
            if (index < 0) return;

            var desc = required[index];
            desc.Worker = worker;
            required[index] = desc;

            ArrivedWorkersCount++;
            
            // The count rises only when an empty slot is filled. Reaching the slot count therefore
            // means every slot holds a worker to animate.
            if (ArrivedWorkersCount >= required.Count)
            {
                required.ForEach(w =>{
                    w.Worker.SetWorkAnimation(w.Animation, self.CurrentState.WorkTime);
                });
                StartWorkInProgress();
            }
        }

        public virtual void CancelInteraction()
        {
            // Only a target still waiting for workers can be cancelled; running work is left
            // alone.
            if (!IsWorkTarget || IsWorkInProgress) return;

            self.stateController.CancelInteraction();
            CUnitController.Instance.RemoveWorkerTarget(this);
            ResetArrivedWorkers();
        }

        protected virtual IEnumerator WorkInProgress()
        {
            IsWorkTarget = false;

            self.CurrentState.interaction.StartWorkingInteraction.Invoke();
            float t = 0;
            // t grows by deltaTime/WorkTime each frame, so with WorkTime 2 it reaches 1 after
            // about 2 seconds. The loop exits before reporting t ≥ 1, hence the explicit final
            // report of 1.
            while (t < 1)
            {
                self.OnStateProgress.Invoke(new EventInfo() { f = t});
                yield return null;
                t += Time.deltaTime / self.CurrentState.WorkTime;
            }
            ResetArrivedWorkers();

            self.OnStateProgress.Invoke(new EventInfo() { f = 1 });
            Work = null;
        }

        private void OnStateChange(EventInfo i)
        {
            TryStartTimeWork();
        }
        protected void TryStartTimeWork()
        {
            if (self.CurrentState != null)
            {
                // Only the first slot's type decides whether this is a timed state.
                if (self.CurrentState.RequiredWorkers.Count > 0 && self.CurrentState.RequiredWorkers[0].workerType == E_PEOPLE_TYPE.E_TIME)
                {
                    StartWorkInProgress();
                }
            }
            else
                StopWorkCoroutine();
        }

        protected void StopWorkCoroutine()
        {
            if (IsWorkInProgress)
            {
                StopCoroutine(Work);
                Work = null;
            }
        }
        protected void StartWorkInProgress()
        {
            // Stopping first keeps at most one work coroutine running.
            StopWorkCoroutine();
            Work = StartCoroutine(WorkInProgress());
        }


        protected virtual void ResetArrivedWorkers()
        {
            IsWorkTarget = false;
            if (self.CurrentState == null) return;
            var required = self.CurrentState.RequiredWorkers;

            // Every filled slot is released; a later slot may fill before an earlier one.
            for (int i = 0; i < required.Count; i++)
            {
                var desc = required[i];
                if (desc.Worker == null) continue;

                // Each worker is told which slot index it held before that slot is cleared.
                desc.Worker.StopWorking(this, i);
                desc.Worker = null;
                required[i] = desc;
            }

            ArrivedWorkersCount = 0;
            workersOffsetIndex = 0;
        }

        public virtual Vector3 GetWorkersOffset()
        {
            var isEven = self.stateController.CurrentState.RequiredWorkers.Count % 2 == 0;
            workersOffsetIndex++;

            // Integer division pairs the indices and the sign alternates. For an odd slot count,
            // calls 1 to 5 give offsets 0, −0.5, 0.5, −1, 1 along Vector3.left. An even count adds
            // 0.25 to each. The index resets to 0 with the arrived workers.
            float positionOffset = (workersOffsetIndex / 2) * 1f * ((workersOffsetIndex % 2) - 0.5f);
            if (isEven)
                positionOffset += 0.25f;

            return Vector3.left * positionOffset;
        }
    }
}
