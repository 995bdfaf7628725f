/*
 * Animates the collection of a dropped resource pile. When its state is about to change, it shows
 * the income text, then shrinks and flies to the first resource's UI position. It then adds all
 * its resources to the level and disables itself. If LiveTime is zero or more, it calls
 * StageProgress(1) on itself after that many seconds.
 */
using DG.Tweening;
using game;
using System.Collections;
using UnityEngine;

namespace Interactable
{
    public class GetIncomController : MonoBehaviour
    {
        [SerializeField] private float LiveTime = 5;
        [SerializeField] private float _flyAnimationTime = 1;

        private InteractableObject self;
        private Coroutine _collectCoroutine;

        internal void Awake()
        {
            self = GetComponent<InteractableObject>();
            self.BeforStateChange.AddListener(BeforeStateChange);

            if (LiveTime >= 0)
                StartCoroutine(Live(LiveTime));
        }

        private IEnumerator Live(float liveTime)
        {
            yield return new WaitForSeconds(liveTime);
            self.StageProgress(1);
        }

        private void BeforeStateChange(EventInfo info)
        {
            // Collection can start only once, because _collectCoroutine stays set.
            // StopAllCoroutines also cancels the Live timer if it is still pending.
            if (_collectCoroutine == null)
            {
                StopAllCoroutines();
                _collectCoroutine = StartCoroutine(CollectAnimationCoroutine());
            }
        }

        private IEnumerator CollectAnimationCoroutine()
        {
            var resources = self.CurrentState.Incom.Resources;
            Sprite firstResoure = resources.GetFirstResource();
            if (firstResoure == null)
                yield break;

            CLevelController.Instance.ShowIncomeText(firstResoure, resources[firstResoure], self.transform.position);

            var targetPos = CLevelController.Instance.GetResUiPos(resources.GetFirstResource());
            transform.DOScale(0.5f, _flyAnimationTime);
            var moveTween = transform.DOMove(targetPos, _flyAnimationTime);

            // Resources are credited only after the move tween has finished or been killed.
            while (moveTween.IsActive() && moveTween.IsPlaying())
                yield return null;

            var pos = transform.position + Vector3.down * 1.5f;
            CLevelController.Instance.AddResource(resources, pos, true);
            self.gameObject.SetActive(false);
        }
    }
}
