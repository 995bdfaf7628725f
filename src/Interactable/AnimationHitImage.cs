/*
 * Drives an Animator from the hit-image events, then passes each event on to child hit images that
 * are also AnimationHitImage. A click fires the "Click" trigger. Progress scrubs state 0 on layer
 * 0 to a normalized time. A next-state event fires "Next". The list of children is built on first
 * use and kept from then on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Interactable
{
    [RequireComponent(typeof(Animator))]
    public class AnimationHitImage : HitImage
    {
        private Animator _animator;

        List<AnimationHitImage> Childs;

        /// <summary>
        /// Trigger hashes are computed once and shared by all instances, so they are not rehashed
        /// on every call.
        /// </summary>
        private static readonly int trigerClick = Animator.StringToHash("Click");
        private static readonly int trigerNext = Animator.StringToHash("Next");

        private static readonly int progressLayer = 0;
        private static readonly int currentState = 0;


        protected void Awake()
        {
            // The animator is fetched before base.Awake runs, so it is already set if the base
            // setup leads to any of the overrides below.
            _animator = GetComponent<Animator>();

            base.Awake();
        }

        public override void JumpEffect()
        {
            InitChild();
            _animator.SetTrigger(trigerClick);
            Childs.ForEach(c => c.JumpEffect());
        }

        internal override void StateProgress(EventInfo info)
        {
            InitChild();
            // The clamp keeps the time just below 1, so the animation stops on its last frames and
            // does not reach the end of the state. For example, info.f of 1.5 plays at 0.9999999.
            _animator.Play(currentState, progressLayer, Mathf.Clamp(info.f, 0.0f, 0.9999999f));
            Childs.ForEach(c => c.StateProgress(info));
        }

        internal override void NextState(EventInfo info)
        {
            InitChild();
            _animator.SetTrigger(trigerNext);
            // Update(0) makes the animator act on the trigger at once, so the new state is in
            // place before the children are told.
            _animator.Update(0);
            Childs.ForEach(c => c.NextState(info));
        }

        private void InitChild()
        {
            // The children are resolved only once. Holders added after the first event are not
            // picked up.
            if (Childs != null)
            {
                return;
            }
            Childs = new List<AnimationHitImage>(GetAllChildHolders().Select(c => c as AnimationHitImage).Where(a => a != null));
        }
    }
}
