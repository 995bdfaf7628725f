/*
 * Credits a pile's resources to the level as soon as its state is about to change. It shows the
 * income text for the first resource but plays no fly tween, and the object stays active
 * afterwards. A non-negative LiveTime makes it call StageProgress(1) on itself after that delay.
 */
using DG.Tweening;
using game;
using System.Collections;
using UnityEngine;

namespace Interactable
{
    public class GetIncomControllerForPeasants : MonoBehaviour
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
            // _collectCoroutine is assigned only here, so later notifications are ignored.
            // StopAllCoroutines cancels the Live timer if it has not fired yet.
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
             // The resources are added at a point 1.5 units below the object.
             var pos = transform.position + Vector3.down * 1.5f;
            CLevelController.Instance.AddResource(resources, pos, true);
            yield break;
        }
    }
}
