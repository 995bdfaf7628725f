/*
 * Shows an object's state icon and drives its time bar. It listens to the object's state-change
 * and progress events and to level-wide resource and worker count changes. Each recheck recomputes
 * whether resources and workers suffice and grays the icon when either is short. While work runs,
 * the big sprite is shown in full color. When the state advances past the first index, the second
 * sprite pair permanently replaces the first.
 */
using game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class IconController : ObjectComponent
    {
        private InteractableObject self;
        private Color GrayColor = new Color(1, 1, 1, 0.5f);
        private Color WhiteColor = Color.white;
        private int type;
        [SerializeField] private Sprite FirstSmallSprite = default;
        [SerializeField] private Sprite FirstBigSprite = default;
        [SerializeField] private Sprite SecondSmallSprite = default;
        [SerializeField] private Sprite SecondBigSprite = default;
        private SpriteRenderer icon;
        private CTimeBar timebar;

        private bool isResourcesEnough;
        private bool isWorkersEnough;

        public override void OnStartObject()
        {
            icon = GetComponent<SpriteRenderer>();
            timebar = GetComponentInChildren<CTimeBar>(true);
            self = GetComponentInParent<InteractableObject>();
            self.OnStateProgress.AddListener(OnStateProgress);
            self.OnStateChange.AddListener(OnStateChange);
            CLevelController.Instance.OnResourceCountChange.AddListener(OnResChange);
            CUnitController.Instance.OnWorkerCountChange.AddListener(OnWorkerChange);
            // A negative world x scale means a parent is mirrored, so flipping the local x cancels
            // the mirror and the icon is not drawn reversed.
            if (transform.lossyScale.x < 0) {
                transform.localScale =
                    new Vector3(
                        -transform.localScale.x,
                        transform.localScale.y,
                        transform.localScale.z
                    );
            }
            // With no current state there is nothing to show, so the whole icon object is
            // deactivated before any refresh.
            if (self.CurrentState == null) {
                gameObject.SetActive(false);
                return;
            }
            OnEnable();
        }

        /// <summary>
        /// Unity can call this before OnStartObject. In that case icon is still null and the
        /// refresh is skipped.
        /// </summary>
        private void OnEnable() {
            if (icon == null) {
                return;
            }
            OnStateChange(new EventInfo());
        }

        public void SetIconColor()
        {
            if (self.GetComponent<InteractionController>().IsInteractionDisabled)
            {
                icon.color = new Color(0, 0, 0, 0);
                return;
            }

            // While the big in-progress sprite is shown, its color stays as OnStateProgress set
            // it.
            if (icon.sprite != FirstBigSprite)
            {
                icon.color = (isResourcesEnough && isWorkersEnough) ? WhiteColor : GrayColor;
            }

            
        }

        private void OnWorkerChange()
        {
            if (self.CurrentState == null) {
                icon.enabled = false;
                return;
            }
            var requiredWorkers = self.CurrentState.RequiredWorkers;
            List<E_PEOPLE_TYPE> listHeroTypes = new List<E_PEOPLE_TYPE>(requiredWorkers.Count);

            foreach (var reqWorker in requiredWorkers)
            {
                listHeroTypes.Add(reqWorker.workerType);
            }

            isWorkersEnough = CUnitController.Instance.HeroesExist(listHeroTypes, false);

            SetIconColor();
        }

        private void OnResChange()
        {
            if (self.CurrentState == null) {
                icon.enabled = false;
                return;
            }
            isResourcesEnough = CLevelController.Instance.EnoughResources(self.CurrentState.Price.Resources, false);
            SetIconColor();
        }

        private void OnStateChange(EventInfo info)
        {
            if (self.CurrentState == null) {
                icon.enabled = false;
                return;
            }
            // NextState sends the new index in i and 0 in f. Any index above 0 (for example 1)
            // therefore swaps to the second pair, while the empty event from OnEnable (i 0, f 0)
            // or a wrap to index -1 keeps the first pair. The swap overwrites the First fields, so
            // it cannot be undone.
            if ((info.i > 0 && info.f == 0) || info.f==1)
            {
                FirstSmallSprite = SecondSmallSprite;
                FirstBigSprite = SecondBigSprite;
            }

            icon.sprite = FirstSmallSprite;

            //call for check enough workers and resource. after 
            OnWorkerChange();
            OnResChange();
        }

        private void OnStateProgress(EventInfo info)
        {
            float progr = info.f;
            // Progress 0 marks the start of work, so the big sprite is shown at full white.
            if (progr == 0)
            {
                icon.sprite = FirstBigSprite;
                icon.color = WhiteColor;
            }

            // When interaction is disabled, the bar is shown full whatever the real progress is.
            if (self.GetComponent<InteractionController>().IsInteractionDisabled)
            {
                progr = 1f;
            }

            if (timebar)
            {
                timebar.SetFilling(progr);
            }
        }
    }
}
