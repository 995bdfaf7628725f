/*
 * Hides and shows the heroes of the listed people types, found through CUnitController, either at
 * once or after 3.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class TeleportFeatures : MonoBehaviour
    {
        public List<E_PEOPLE_TYPE> PeoplesType = new();

        public void TeleportAway()
        {
            StartCoroutine(Away(3.5f));
        }

        public void TeleportAwayNow()
        {
            StartCoroutine(Away(0));
        }

        IEnumerator Away(float waitTime)
        {
            // With zero wait nothing is yielded, so the heroes hide during the StartCoroutine call
            // itself.
            if (waitTime > 0)
                yield return new WaitForSeconds(waitTime);

            SetVisibility(false);
        }

        public void TeleportInGame()
        {
            StartCoroutine(In());
        }

        IEnumerator In()
        {
            // Hides the heroes first, then brings them back 3.5 seconds later.
            SetVisibility(false);
            yield return new WaitForSeconds(3.5f);
            SetVisibility(true);
        }

        private void SetVisibility(bool visibility)
        {
            foreach (var people in PeoplesType)
            {
                CHero hero = CUnitController.Instance.GetHero(people);

                // Each hero's "image" child and its own visibility are switched together.
                hero.transform.Find("image").gameObject.SetActive(visibility);

                hero.SetVisible(visibility);
            }
        }
    }
}
