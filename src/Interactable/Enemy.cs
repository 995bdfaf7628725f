/*
 * Drives an enemy that walks from a generator to a target building, blocks it, and is hidden when
 * defeated. Movement is not a Unity coroutine: Patrol is an IEnumerator advanced by hand, first by
 * StartPatrol and then by each Arrived callback, so the route advances one step per arrival.
 * Arriving marks the target reached, puts a BLOCK sprite over the target's main image, and fires
 * OnArived once, since its listeners are removed right after. An interaction whose conditions are
 * all met pauses the walk, and a reset resumes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using game;

namespace Interactable
{
    public class Enemy : EnemyStand
    {
        Collider _threatZone;
        int _patrolIndex;

        public InteractableObject target;

        bool isTargetReached = false;
        protected IEnumerator _Patrol;

        public List<Point> Waypoints { get; set; }

        public UnityEvent OnArived = new UnityEvent();
        public UnityEvent OnDefeat = new UnityEvent();

        [SerializeField] Sprite blockSprite;
        [SerializeField] Color blockColor;
        public override float speed
        {
            get
            {
                return base.speed;
            }

            protected set
            {
                base.speed = value;
            }
        }
        /// <summary>
        /// Keeps the interactable object's place, and the danger it puts there, in step with the
        /// road point the enemy last stood on.
        /// </summary>
        public override Point lastRoadPoint
        {
            protected set
            {
                base.lastRoadPoint = value;
                Self.PlacePos.RemoveObject(Self);
                Self.PlacePos = value.AddObject(Self);
            }
        }

        public override void OnStartObject()
        {
            base.OnStartObject();
            // radar_zone is optional; the null-conditional leaves _threatZone null when that child
            // is missing.
            _threatZone = transform.Find("radar_zone")?.GetComponent<Collider>();
            Self.OnHandleInteraction.AddListener(OnHandleInteraction);
            speed = 1;
            NextDirection(transform.position + Vector3.left , true);
            // The enemy starts hidden. ActivateEnemy brings it back, and it returns early if the
            // object is already active.
            gameObject.SetActive(false);
        }

        internal override void OnResetObject(EventInfo info)
        {
            // Only resumes while a patrol is in progress. _Patrol is null before StartPatrol and
            // after a two-point route finishes.
            if (!(_Patrol is null))
            {
                StateMashine.SetTrigger(trigerGo);
                PauseMove(false);
            }
        }

        void OnHandleInteraction(EventInfo info)
        {
            if (!info.isAllTrue) return;
            if (!(_Patrol is null))
            {
                StateMashine.SetTrigger(trigerStop);
                PauseMove(true);
            }
        }

        void Start()
        {
        }

        public void ActivateEnemy()
        {
            if (gameObject.activeSelf) return;
            if(Waypoints != null)
            {
                // Places the enemy on the first waypoint before it is shown. Without Waypoints it
                // appears where it was instantiated, and Patrol ends at once.
                SetCurrentPosition(Waypoints[0]);
            }
            gameObject.SetActive(true);
            StartPatrol();
        }

        public override void Defeat()
        {
            base.Defeat();
            // The block image and OnDefeat only apply once the target was reached, since that is
            // when ShowBlockImage(true) ran.
            if (isTargetReached)
            {
                OnDefeat.Invoke();
                ShowBlockImage(false);
            }
            StartCoroutine(DestroyEnemy());
        }

        internal bool IsAlive()
        {
           return gameObject.activeSelf;
        }

        public void SetGeneratorsActive(bool flag)
        {
            // Collects the target and the other interactable objects under the target's parent.
            var objects = target.transform.parent.gameObject.GetComponentsInChildren<InteractableObject>().ToList();

            if (flag)
            {
                foreach (var o in objects) o.Continue();
            }
            else
            {
                foreach (var o in objects) StopWorking(o);
            }
        }

        private static void StopWorking(InteractableObject element)
        {
            var workerController = element.GetComponent<WorkerController>();
            var stateController = element.GetComponent<StateController>();

            // Work in progress outside the "generate" state is refunded: the current state's price
            // is added back at the object's position, and the object is reset. Otherwise every
            // worker that has arrived is sent away.
            if (workerController.IsWorkInProgress && stateController.CurrentState.StateName != "generate")
            {
                CLevelController.Instance.AddResource(stateController.CurrentState.Price.Resources, stateController.transform.position);
                element.ResetObject();
            }
            else
            {
                // The count is read once, so the loop runs that many cancellations even if
                // cancelling changes arrivedWorkersCount.
                var count = workerController.arrivedWorkersCount;
                for (int i = 0; i < count; i++)
                {
                    workerController.CancelInteraction();
                }
            }
        }

        protected virtual IEnumerator DestroyEnemy()
        {
            StateMashine.SetTrigger(trigerDead);
            yield return null;
            var stateInfo = StateMashine.GetCurrentAnimatorStateInfo(0);
            var time = stateInfo.length / (stateInfo.speed * stateInfo.speedMultiplier);

            // After one frame, the enemy is returned to the hidden, left-facing pose that
            // OnStartObject leaves it in.
            StateMashine.SetTrigger(trigerStop);
            NextDirection(transform.position + Vector3.left, true);
            gameObject.SetActive(false);
        }

        public void StartPatrol()
        {
            _Patrol = Patrol();
            // Runs Patrol up to its first yield, which issues the first move.
            _Patrol.MoveNext();
        }

        protected override void Arrived()
        {
            // Advances the route by one step before the arrival side effects run.
            _Patrol.MoveNext();
            ShowBlockImage(true);
            isTargetReached = true;
            StateMashine.SetTrigger(trigerStop);
            NextDirection(transform.position - Vector3.up, false);
            OnArived.Invoke();
            OnArived.RemoveAllListeners();
        }
        IEnumerator Patrol()
        {
            if (Waypoints is null || Waypoints.Count == 0) yield break;
            StateMashine.SetTrigger(trigerGo);
            // A two-point route only goes to Waypoints[1]. The next arrival sets the stop trigger
            // and clears _Patrol, so later resets no longer resume it.
            if (Waypoints.Count == 2)
            {
                MoveToPoint(Waypoints[1]);
                yield return null;
                StateMashine.SetTrigger(trigerStop);
                _Patrol = null;
                yield break;
            }

            var moveIndex = 1;
            var cycleIndex = GetCycleIndex(Waypoints);

            while (true)
            {
                // Each yield hands control back until Arrived calls MoveNext again.
                for (; moveIndex < Waypoints.Count; moveIndex++)
                {
                    MoveToPoint(Waypoints[moveIndex]);
                    yield return null;
                }

                // If Waypoints[1] repeats later, the route is a loop and the walk goes on from
                // index 2, the point after Waypoints[1]. Otherwise it goes back down to index 2
                // and walks forward again from index 1.
                if (cycleIndex > 0)
                {
                    moveIndex = 2;
                }
                else
                {
                    // For example, with points A, B, C, D the walk goes B, C, D, then back to C,
                    // then B, C, D again, because this loop leaves moveIndex at 1.
                    for (moveIndex = Waypoints.Count - 2; moveIndex > 1; moveIndex--)
                    {
                        MoveToPoint(Waypoints[moveIndex]);
                        yield return null;
                    }
                }
            }
        }

        int GetCycleIndex(List<Point> waypoints)
        {
            // Returns the last index from 2 onward whose point equals Waypoints[1] by ==, or -1
            // when none does. For example, A, B, C, B gives 3.
            var cIndex = 1;
            for (int i = 2; i < waypoints.Count; i++)
            {
                if (waypoints[i] == waypoints[1]) cIndex = i;
            }
            if (cIndex <= 1) return -1;
            return cIndex;
        }

        protected void MoveToPoint(Point waypoint)
        {
            StateMashine.SetTrigger(trigerGo);
            
            // EnemyStand.OnStartObject sets isFly to true, so MoveTo is used unless the flag is
            // cleared later.
            if(isFly)
            {
                MoveTo(waypoint);
                return;
            }
            MoveMaxTo(waypoint);
        }

        void ShowBlockImage(bool flag)
        {
            if (flag)
            {
                // Creates a BLOCK child under the target's main image, at z -15 and 0.8 scale. The
                // false branch finds it again by that name.
                var go = new GameObject();

                var originPosition = target.mainImage.transform.position;
                originPosition.z = -15;
                go.transform.position = originPosition;
                go.transform.parent = target.mainImage.transform;
                go.name = "BLOCK";
                var sr = go.AddComponent<SpriteRenderer>();

                

                sr.sprite = blockSprite;
                sr.color = blockColor;
                go.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                return;
            }

            var obj = target.mainImage.transform.Find("BLOCK").gameObject;
            if (obj) Destroy(obj);
        }

        public void MoveToCurrentTarget()
        {
            if (isTargetReached) return;
            // Walks to the first neighbour of the target's place rather than to the place itself,
            // and does nothing once the target was reached.
            MoveToPoint(target.PlacePos.neighbours[0]);
        }

        protected new void Update()
        {
            base.Update();
            if(_threatZone != null)
            {
                var alive = IsAlive();
            }
        }
    }
}
