/*
 * A worker unit that walks to a WorkerController, works there, and returns home, driving an
 * Animator through the hashed triggers and parameters declared below. The single OnArived event is
 * rebound for each trip: AddTarget binds ArivedAtWork, GoHome binds ArivedAtHome, and the base
 * class's Arrived callback fires it once and clears it. When the worker reaches home, any bag
 * contents are credited through CUnitController. Start must run before the speed setter or
 * SetStateTrigger are used, because it assigns the Animator and the ToolsActivator they rely on.
 */
using DG.Tweening;
using Interactable;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class CWorker : People, IUniversalWorker
    {
        /// <summary>
        /// Not serialized, so it stays zero until SetRunSpeed or ChangeRunSpeed sets it; it is used
        /// when heading to work or fleeing.
        /// </summary>
        private float run_speed;

        [SerializeField]
        private float walk_speed;

        /// <summary>
        /// Base delay that StopWorking scales by the worker's index before sending it home.
        /// </summary>
        [SerializeField]
        private float idle_after_work_time;

        public E_PEOPLE_TYPE hero_type;

        /// <summary>
        /// When true, the worker is hidden after Start and after each return home.
        /// </summary>
        public bool invisible_wait_state = true;

        /// <summary>
        /// Kept so that AddTarget can cancel a pending walk home started by StopWorking.
        /// </summary>
        private Coroutine IdleCoroutine;

        private delegate void BaseDeligate();

        public static readonly int trigerGoToWork = Animator.StringToHash("GoToWork");

        public static readonly int trigerResetTask = Animator.StringToHash("ResetTask");

        public static readonly int trigerFinishWork = Animator.StringToHash("FinishWork");

        public static readonly int trigerEnemyHit = Animator.StringToHash("EnemyHit");

        public static readonly int trigerEnemyMagick = Animator.StringToHash("EnemyMagick");

        public static readonly int trigerArived = Animator.StringToHash("Arived");

        public static readonly int trigerArivedHome = Animator.StringToHash("ArivedHome");

        public static readonly int trigerKill = Animator.StringToHash("Kill");

        public static readonly int trigerEnemyFree = Animator.StringToHash("EnemyFree");

        public static readonly int trigerWin = Animator.StringToHash("Win");

        public static readonly int trigerSadWin = Animator.StringToHash("SadWin");

        public static readonly int trigerFight = Animator.StringToHash("Fight");

        public static readonly int boolLadderUp = Animator.StringToHash("isLadderUp");

        public static readonly int boolLadderDown = Animator.StringToHash("isLadderDown");

        public static readonly int floatSpeed = Animator.StringToHash("Speed");

        public static readonly int floatBag = Animator.StringToHash("isBag");

        public static readonly int floatDirection = Animator.StringToHash("Direction");

        public static readonly int boolPortal = Animator.StringToHash("isPortal");

        /// <summary>
        /// Compared against shortNameHash, so these must match Animator state names, not full
        /// paths.
        /// </summary>
        public static readonly int stateGoBack = Animator.StringToHash("GoBack");

        public static readonly int stateInHome = Animator.StringToHash("InHome");

        private WorkerController target;

        private ResourceList bag;

        private Slider timing_slider;

        private float workTime = 0f;

        private float startWorkTime = 0f;

        private GameObject starRenderer;

        private Animator StateMashine;

        protected ToolsActivator toolsActivator;

        protected bool isScary;

        private bool isDance;

        private int lastPropertyHash = int.MinValue;

        protected Vector3 IdleDirection = Vector3.down;

        private AudioSource audioSorce;

        private bool _isInactive;

        public readonly bool is_bag = true;

        public UnityEvent OnArived { get; private set; } = new UnityEvent();

        /// <summary>
        /// Every assignment is mirrored into the Animator's Speed float, so it needs StateMashine
        /// to be set.
        /// </summary>
        public override float speed
        {
            get =>
                base.speed;
            protected set
            {
                base.speed = value;
                StateMashine.SetFloat(floatSpeed, speed);
            }
        }

        /// <summary>
        /// Setting the property goes through SetInactive, so the worker-count event fires only on a
        /// real change.
        /// </summary>
        public bool IsInactive { get => _isInactive; set => SetInactive(value); }

        public void AddToUnits()
        {
            SetStateTrigger(trigerGoToWork);
            CUnitController.Instance.AddWorker(this);
        }

        public void SetWalkSpeed(float value)
        {
            walk_speed = value;
        }

        public void SetRunSpeed(float value)
        {
            run_speed = value;
        }

        protected override void SetRoadProperty(string property)
        {
            lastPropertyHash = Animator.StringToHash(property);
            StateMashine.SetTrigger(lastPropertyHash);
        }

        /// <summary>
        /// Free means active, not panicking and without a target, with animator layer 1 in GoBack
        /// or InHome and the isBag float below 1.
        /// </summary>
        public bool IsFreeState()
        {
            AnimatorStateInfo currentAnimatorStateInfo = StateMashine.GetCurrentAnimatorStateInfo(1);
            if (!IsInactive && !IsWorkerInPanic() && target == null && (currentAnimatorStateInfo.shortNameHash == stateGoBack || currentAnimatorStateInfo.shortNameHash == stateInHome))
            {
                return StateMashine.GetFloat(floatBag) < 1f;
            }
            return false;
        }

        public bool IsWorkerInPanic()
        {
            // The &= has a side effect: once layer 0 reaches InHome, isScary is cleared. For
            // example, with isScary true at home, the flag becomes false and the call returns
            // false.
            return isScary &= !IsWorkerInSave();
        }

        public bool IsWorkerInSave()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(0).shortNameHash == stateInHome;
        }

        public AnimatorStateInfo GetCurrentStateInfo()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(0);
        }

        /// <summary>
        /// Readies the tools before each trigger; every trigger fired on this worker goes through
        /// here except the road triggers in SetRoadProperty.
        /// </summary>
        public void SetStateTrigger(int t)
        {
            toolsActivator.SetReady();
            StateMashine.SetTrigger(t);
        }

        /// <summary>
        /// The star child is optional, so both accessors tolerate its absence.
        /// </summary>
        public bool StarActive
        {
            get
            {
                return starRenderer && starRenderer.activeSelf;
            }
            set
            {
                if (starRenderer)
                {
                    starRenderer.SetActive(value);
                }
            }
        }

        E_PEOPLE_TYPE IUniversalWorker.worker_type => hero_type;

        /// <summary>
        /// The new run speed applies at once only to a busy worker; a free one picks it up on its
        /// next AddTarget.
        /// </summary>
        public void ChangeRunSpeed(float delta)
        {
            run_speed += delta;
            if (!IsFreeState())
            {
                speed = run_speed;
            }
        }

        private void SetInactive(bool value)
        {
            if (_isInactive != value)
            {
                _isInactive = value;
                OnChangeInactive();
            }
        }

        private void OnChangeInactive()
        {
            CUnitController.Instance.OnWorkerCountChange.Invoke();
        }

        private void Awake()
        {
            Transform star = transform.Find("star");
            if (star != null)
            {
                starRenderer = star.gameObject;
            }
            base.Awake();
        }

        protected void Start()
        {
            // The Animator is fetched first because the speed assignment at the end of Start
            // writes to it.
            StateMashine = GetComponentInChildren<Animator>();
            audioSorce = gameObject.AddComponent<AudioSource>();
            base.Start();
            // The progress slider stays hidden until work begins.
            if (base.transform.Find("timing"))
            {
                timing_slider = base.transform.Find("timing").GetComponent<Slider>();
                timing_slider.gameObject.SetActive(value: false);
            }
            if (invisible_wait_state)
            {
                SetVisible(false);
            }
            NextDirection(base.transform.position + IdleDirection, rotate: true);
            // Speed is set to a tiny positive value rather than zero, which also writes it to the
            // Animator.
            speed = 1E-07f;
            toolsActivator = gameObject.GetComponentInChildren<ToolsActivator>();
        }

        private void Update()
        {
            if (timing_slider && timing_slider.IsActive())
            {
                // Shows the fraction of the work animation that has elapsed. For example, with
                // workTime 4 and 1 s elapsed, the value is 0.25.
                timing_slider.value = (Time.time - startWorkTime) / workTime;
            }
            base.Update();
        }

        /// <summary>
        /// Sets isDance before anything else, which makes GoHome a no-op, so the worker stays put
        /// for the win animation.
        /// </summary>
        public void SetDanceState(bool isHappy)
        {
            ForceStop(true);
            isDance = true;
            PauseMove(true);
            NextDirection(base.transform.position + Vector3.down, rotate: false);
            SetStateTrigger(trigerResetTask);
            if (isHappy)
            {
                SetStateTrigger(trigerWin);
            }
            else
            {
                SetStateTrigger(trigerSadWin);
            }
        }

        /// <summary>
        /// Replaces any arrival handler with ArivedAtWork. It fires GoToWork only when the bag is
        /// empty and cancels a pending idle walk home so that it cannot interrupt the new trip.
        /// </summary>
        public void AddTarget(WorkerController _target, bool isOffset = false)
        {
            OnArived.RemoveAllListeners();
            OnArived.AddListener(ArivedAtWork);
            if (bag == null)
            {
                SetStateTrigger(trigerGoToWork);
            }
            if (IdleCoroutine != null)
            {
                StopCoroutine(IdleCoroutine);
            }
            StateMashine.GetCurrentAnimatorStateInfo(1);
            target = _target;
            speed = run_speed;
            // With isOffset, the controller supplies a per-worker offset around its place and its
            // own position.
            if (isOffset)
            {
                MoveTo(target.PlacePos, target.GetWorkersOffset(), target.transform.position);
            }
            else
            {
                MoveTo(target.PlacePos);
            }
            SetVisible(true);
        }

        public WorkerController GetTarget()
        {
            return target;
        }

        /// <summary>
        /// Ignores controllers other than the current target, so a stale release cannot cancel a
        /// newer task.
        /// </summary>
        public void RemoveTarget(WorkerController _target)
        {
            if (target == _target)
            {
                if (timing_slider)
                {
                    timing_slider.gameObject.SetActive(value: false);
                }
                SetStateTrigger(trigerResetTask);
                target = null;
                GoHome();
            }
        }

        public void StopWorking(WorkerController obj, int index = 0)
        {
            // A worker that RemoveTarget already released has no target; one sent to another
            // controller since then keeps that task.
            if (base.gameObject.activeSelf && (target == null || obj == target))
            {
                // Clears the flag directly and announces the change, then InactiveWate below sets
                // it again.
                if (IsInactive)
                {
                    _isInactive = false;
                    CUnitController.Instance.OnWorkerCountChange.Invoke();
                }
                if (timing_slider != null)
                {
                    timing_slider.gameObject.SetActive(value: false);
                }
                // Staggers workers by index. With idle_after_work_time 2, index 0 heads home after
                // 2 s and index 2 after 4 s; the inactive period lasts 0 s and 0.8 s respectively.
                float second = (index + 2) * idle_after_work_time / 2f;
                IdleCoroutine = StartCoroutine(IdleWate(second));
                StartCoroutine(InactiveWate(index * idle_after_work_time * 0.2f));
                target = null;
                SetStateTrigger(trigerFinishWork);
            }
        }

        private IEnumerator IdleWate(float second)
        {
            yield return new WaitForSeconds(second);
            speed = walk_speed;
            GoHome();
        }

        /// <summary>
        /// With a zero delay, the coroutine sets the flag true and back to false within the
        /// StartCoroutine call.
        /// </summary>
        private IEnumerator InactiveWate(float second)
        {
            IsInactive = true;
            if (second > 0f)
            {
                yield return new WaitForSeconds(second);
            }
            IsInactive = false;
        }

        /// <summary>
        /// Ignored when already scared, at home, or for the two hero types. Otherwise the worker
        /// drops its target through CUnitController and flees home at run speed.
        /// </summary>
        public virtual void ScareMe(CWorker _enemy = null)
        {
            if (isScary || IsInHome() || hero_type == E_PEOPLE_TYPE.E_HERO_MAN || hero_type == E_PEOPLE_TYPE.E_HERO_WOMAN)
            {
                return;
            }
            speed = run_speed;
            isScary = true;
            // EnemyFree is cleared here, and MoveBackPanic sets it again right after EnemyHit.
            StateMashine.ResetTrigger(trigerEnemyFree);
            CUnitController.Instance.RemoveWorkerTarget(target);
            MoveBackPanic();
        }

        public virtual void FreeMe()
        {
            speed = walk_speed;
            SetStateTrigger(trigerResetTask);
            GoHome();
        }

        protected void MoveBackPanic()
        {
            SetStateTrigger(trigerEnemyHit);
            SetStateTrigger(trigerEnemyFree);
            // The particle effect stays on until ArivedAtHome turns it off.
            SetEffectByName("scary_particle", active: true);
            GoHome();
        }

        public override void SetVisible(bool b)
        {
            base.SetVisible(b);
            if (starRenderer)
            {
                starRenderer.GetComponent<Renderer>().enabled = b;
            }
        }

        /// <summary>
        /// Plays on animator layer 2 and records the timing that Update turns into slider progress.
        /// </summary>
        public void SetWorkAnimation(string animationName, float animationTime)
        {
            toolsActivator.SetReady();
            StateMashine.Play(animationName, 2);
            startWorkTime = Time.time;
            workTime = animationTime;
        }

        protected override void Arrived()
        {
            // Invoking and then clearing means each arrival handler runs once per trip.
            OnArived.Invoke();
            OnArived.RemoveAllListeners();
            speed = 1E-07f;
        }

        protected override void ProblemOnRoad(InteractableObject problem)
        {
            // A worker with a task asks the unit controller to release it instead of panicking;
            // the base handling runs only for a worker without a task.
            if (target)
            {
                CUnitController.Instance.RemoveWorkerTarget(target);
            }
            else
            {
                MoveBackPanic();
                base.ProblemOnRoad(problem);
            }
        }

        public bool BagContainsKey(Sprite key)
        {
            if (bag != null)
            {
                return bag.ContainsKey(key);
            }
            return false;
        }

        public void ResetBag()
        {
            bag = null;
        }

        /// <summary>
        /// A missing key yields 0 through TryGetValue's default; bag must be set, because it is
        /// used without a null check.
        /// </summary>
        public int GetBagProductCount(Sprite key)
        {
            int value;
            bag.TryGetValue(key, out value);
            return value;
        }

        public void GoHome()
        {
            if (!isDance)
            {
                base.GoHome();
                // Rebinding after the base call replaces any ArivedAtWork handler left from an
                // aborted trip.
                OnArived.RemoveAllListeners();
                OnArived.AddListener(ArivedAtHome);
            }
        }

        /// <summary>
        /// Resets carrying and panic state, credits the bag after the level's income bonus, and
        /// faces the idle direction. ArivedHome fires only if layer 0 is not already InHome.
        /// </summary>
        private void ArivedAtHome()
        {
            StateMashine.SetFloat(floatBag, 0f);
            SetEffectByName("scary_particle", active: false);
            SetVisible(!invisible_wait_state);
            if (bag != null)
            {
                CUnitController.Instance.AddRes(CLevelController.Instance.UseAllIncomeResourcesBonus(bag));
            }
            bag = null;
            isScary = false;
            NextDirection(base.transform.position + IdleDirection, rotate: false);
            if (!GetCurrentStateInfo().IsName("InHome"))
            {
                SetStateTrigger(trigerArivedHome);
            }
        }

        private void ArivedAtWork()
        {
            // The controller is told first, then the animator switches to the arrived state and
            // the worker faces the controller.
            target.StartWorking(this);
            SetStateTrigger(trigerArived);
            NextDirection(target.transform.position, rotate: false);
        }

        public Vector3 GetPosition()
        {
            return base.transform.position;
        }
    }
}
