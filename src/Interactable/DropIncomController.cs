/*
 * Turns an interactable object's income into physical resource piles just before the object
 * changes state. OnStartObject subscribes to the object's events and creates a holder for spawned
 * piles. At each state change the income is multiplied and dropped in piles of at most
 * maxResInPile. After that, the surplus the level controller's bonus adds is dropped as a second
 * batch. The same multiplication is applied to the bubble info, so the shown income matches what
 * drops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using game;

namespace Interactable
{
    public class DropIncomController : ObjectComponent
    {
        protected InteractableObject self;

        [SerializeField] int maxResInPile = 10;
        [SerializeField] private int Multyplyer = 1;

        private Transform DropHolder;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.BeforStateChange.AddListener(BeforStateChange);
            self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);

            // The holder is a new root object with no parent, so a zero localPosition puts it at
            // the world origin. Every spawned pile is parented to it.
            var g = new GameObject();
            g.name = "dropHolder";
            DropHolder = g.transform;
            DropHolder.localPosition = Vector3.zero;
        }

        public void SetMultyplyer(int value)
        {
            Multyplyer = value;
        }

        private void AddBubbleInfo(BubbleInfo info)
        {
            info.incomRes = GetFinalIncom(info.incomRes);
        }

        virtual internal void BeforStateChange(EventInfo info)
        {
            StartCoroutine(DropAllIncomPlusBonus(GetFinalIncom(self.CurrentState.Incom.Resources)));
        }

        protected ResourceList GetFinalIncom(ResourceList incom)
        {
            ResourceList finalIncom = incom.Copy();
            // Adds the base list Multyplyer − 1 more times. With Multyplyer 3 and 4 wood, the
            // result holds 12 wood. At 1 or below, only the copy is returned.
            for (int i = 1; i < Multyplyer; i++)
            {
                finalIncom.AddResourceList(incom);
            }
            return finalIncom;
        }

        protected IEnumerator DropAllIncomPlusBonus(ResourceList incom)
        {
            yield return DropAllIncom(incom);
            // The bonus batch is the bonus-applied total minus the plain income. Only the extra
            // amount drops again, flagged as bonus.
            ResourceList resIncomes = CLevelController.Instance.UseAllIncomeResourcesBonus(incom) - incom;
            yield return DropAllIncom(resIncomes, true);
        }

        protected IEnumerator DropAllIncom(ResourceList incom, bool isBonus = false)
        {
            var Delta = new Rect(0, 0, 1, 1);
            // The 1×1 scatter box is shifted half a unit toward the world origin on each axis.
            // Piles therefore land on the side of the object that faces the centre.
            Delta.center = new Vector2(transform.position.x < 0 ? 0.5f : -0.5f, transform.position.y < 0 ? 0.5f : -0.5f);

            foreach (var p in incom)
            {
                if (ResourceList.IsNeedShow(p.Key))
                {
                    // Full piles drop first, then the remainder. With 23 and maxResInPile 10, this
                    // gives two piles of 10 and one of 3, with a 0.2 s pause after each full pile.
                    for (int i = p.Value / maxResInPile; i > 0; i--)
                    {
                        var newItem = DropPile(p.Key, maxResInPile, Delta);
                        if(isBonus && p.Key.name.Contains("gold"))
                        {
                            newItem.GetComponentInChildren<SpriteRenderer>().sprite = 
                                newItem.GetComponentsInChildren<SpriteRenderer>()[1].sprite; 
                        }
                        yield return new WaitForSeconds(0.2f);
                    }
                    var rest = DropPile(p.Key, p.Value % maxResInPile, Delta);
                    if (rest && isBonus && p.Key.name.Contains("gold"))
                    {
                        rest.GetComponentInChildren<SpriteRenderer>().sprite = rest.GetComponentsInChildren<SpriteRenderer>()[1].sprite;
                    }
                }
            }
        }

        private InteractableObject DropPile(Sprite key, int value, Rect Delta)
        {
            if (value <= 0) return null;

            var curr = Instantiate(CLevelController.Instance.defaultDropRes, transform.position + Vector3.back * 5, Quaternion.identity, DropHolder);
            curr.OnLevelStart();

            float deltaX = (Random.Range(Delta.xMin, Delta.xMax)); 
            float deltaY =(Random.Range(Delta.yMin, Delta.yMax));
                curr.GetComponent<Moover>().Jumping(transform.position + new Vector3(deltaX, deltaY));

            curr.CurrentState.Incom.Resources = new ResourceList(new KeyValuePair<Sprite, int>(key, value));
            curr.GetComponentInChildren<SpriteRenderer>().sprite = key;
            return curr;
        }
    }
}
