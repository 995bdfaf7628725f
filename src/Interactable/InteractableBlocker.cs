/*
 * Keeps an object locked until the player holds enough of the resource its blocker objects yield.
 * At start it sums the blockers' incomes into NeedRes, adds that to the object's price and
 * registers the first resource with the level at zero. It then shows a have/need counter that
 * refreshes on each resource-count change until the object unlocks.
 */
using game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Interactable
{
    public class InteractableBlocker : ObjectComponent
    {
        [SerializeField] private Sprite blockSprite;

        [SerializeField] protected List<InteractableObject> Blockers;
        protected ResourceList NeedRes = new ResourceList();
        protected InteractableObject Self;

        protected Text text;

        public override void OnStartObject()
        {
            Self = GetComponent<InteractableObject>();
            foreach(var b in Blockers)
            {
                NeedRes.AddResourceList(b.CurrentState.Incom.Resources);
            }
            Self.CurrentState.Price.Resources.AddResourceList(NeedRes);

            text = GetComponentInChildren<Text>();
            CLevelController.Instance.AddResource(new ResourceList(new KeyValuePair<Sprite, int>(NeedRes.GetFirstResource(), 0)));

            CLevelController.Instance.OnResourceCountChange.AddListener(BlockCheck);
            BlockCheck();
            Self.OnStateChange.AddListener(OnStateChange);
        }

        private void OnStateChange(EventInfo info)
        {
            transform.Find("Arrow").gameObject.SetActive(false);
            transform.Find("fx-build-up").gameObject.SetActive(true);
        }

        private void BlockCheck()
        {
            int resCount = CLevelController.Instance.GetInventoryObjectCount(NeedRes.GetFirstResource());
            text.text = resCount.ToString() + "/" + NeedRes[NeedRes.GetFirstResource()].ToString();

            // Unlocks once the held count reaches the number of blockers, so with 3 blockers, 3 of
            // the resource are enough. The listener is removed so this unlocking runs only once.
            if (Blockers.Count <= resCount)
            {
                CLevelController.Instance.OnResourceCountChange.RemoveListener(BlockCheck);

                Self.CurrentState.Price.SpecialRequirementsSprite = null;
                text.transform.parent.gameObject.SetActive(false);
                transform.Find("icon").gameObject.SetActive(true);
                transform.Find("GoldFX").gameObject.SetActive(true);
                transform.Find("Arrow").gameObject.SetActive(true);
            }
        }
    }
}
