/*
 * Drops a building's income once for each worker that has arrived, just before its state changes.
 * The resource effect on the building image plays first, and then the summed list goes to the
 * inherited drop-plus-bonus routine.
 */
using UnityEngine;
using System.Collections;
using game;

namespace Interactable
{
    public class BuildIncomController : DropIncomController
    {
        [SerializeField] HitImage BuidingImage;

        internal override void BeforStateChange(EventInfo info)
        {
            ResourceList dropIncom = self.CurrentState.Incom.Resources.Copy();
            var workersWigetController = GetComponent<BuildingWorkerController>();
            // The loop runs from count−1 down to 1. With 3 arrived workers it adds the income
            // twice to the first copy, so three times the income drops. With 0 or 1 worker, only
            // the single copy drops.
            for (int i = workersWigetController.arrivedWorkersCount - 1; i > 0; i--)
                dropIncom += self.CurrentState.Incom.Resources;
            StartCoroutine(DropAllIncomAndEffect(dropIncom));
        }

        protected IEnumerator DropAllIncomAndEffect(ResourceList incom)
        {
            if (BuidingImage)
                BuidingImage.GenerateResourcesEffect();
            yield return new WaitForSeconds(0.55f);

            yield return DropAllIncomPlusBonus(incom);
        }
    }
}
