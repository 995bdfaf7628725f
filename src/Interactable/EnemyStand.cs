/*
 * Base for enemies standing on a map object. It links the InteractableObject, its Animator and the
 * facing logic inherited from People, and turns state progress into a fight animation.
 * OnStartObject must run first, since it fills Self and StateMashine, which the other methods use.
 */
using UnityEngine;
using game;

namespace Interactable
{
    public class EnemyStand : People, IObjectComponent
    {
        protected InteractableObject Self;
        protected Animator StateMashine;
        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerFight = Animator.StringToHash("fear");
        protected static int trigerStopFight = Animator.StringToHash("fear");
        /// <summary>
        /// trigerFight, trigerStopFight and trigerDead all hash "fear", so setting any of them sets
        /// the same Animator trigger.
        /// </summary>
        protected static int trigerDead = Animator.StringToHash("fear");
        protected static int floatDirection = Animator.StringToHash("Direction");
        public static readonly int AttackAction = Animator.StringToHash("attack");

        public virtual void OnStartObject()
        {
            // Flagged as flying, which makes Enemy.MoveToPoint use MoveTo.
            isFly = true;
            Self = GetComponent<InteractableObject>();
            Self.OnLevelStart();
            Self.OnStateProgress.AddListener(OnStateProgress);
            StateMashine = Self.mainImage.GetComponentInChildren<Animator>();
            rotationTransform = StateMashine.transform;
            base.Start();

            var t = transform.Find("StartRotation");
            // Faces the StartRotation child when there is one, otherwise downward.
            if (t)
            {
                NextDirection(t.position, true);
            }
            else NextDirection(transform.position + Vector3.down, true);
        }

        internal virtual void OnResetObject(EventInfo info)
        {
            NextDirection(transform.position + Vector3.down, false);
        }

        internal void OnStateProgress(EventInfo info)
        {
            // Starts the fight only when progress f is 0. The attacker is the first required
            // worker of the current state, or of the parent object's state when this one has none.
            if (info.f == 0)
            {
                var attacker = Self.CurrentState.RequiredWorkers[0].Worker;
                if (attacker is null)
                {
                    attacker = transform.parent.GetComponentInParent<InteractableObject>().CurrentState.RequiredWorkers[0].Worker;
                }
                FightWith(attacker);
            }
        }

        void Start()
        {
        }

        public virtual void FightWith(IUniversalWorker hero)
        {
            // A null hero leaves facing and animation unchanged.
            if (hero is null) return;
            NextDirection(hero.GetPosition(), false);
            StateMashine.SetTrigger(trigerFight);
        }

        public void FightTo(Transform to)
        {
            NextDirection(to.position, false);
            StateMashine.SetTrigger(trigerFight);
        }

        public virtual void Defeat() { }
    }
}
