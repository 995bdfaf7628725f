/*
 * Puts an income sprite and the amounts for the current and next level into the object's bubble.
 * Index starts at 0 and rises by one per state change, capped at Values.Length - 2 so Index + 1
 * exists; with the default six values it stops at 4, showing 40 now and 0 next.
 */
using UnityEngine;

namespace Interactable
{
    public class GiveResourcesBubble : ObjectComponent
    {
        [SerializeField]
        Sprite BuildingIncom;
        [SerializeField]
        int[] Values = new int[] { 0, 10, 20, 30, 40, 0 };
        protected int Index; 
        protected InteractableObject self;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
            self.OnStateChange.AddListener(_ => AddIndex(1));
        }

        private void AddIndex(int inc)
        {
            Index += inc;
            if (Index < 0)
            {
                Index = 0;
                return;
            }
            if (Index >= Values.Length - 1)
            {
                Index = Values.Length - 2;
            }
        }
        protected virtual void OnBubbleInfoUpdate(game.BubbleInfo info)
        {
            info.buildingIncom = BuildingIncom;
            info.nowText = GetBubbleText(Values[Index], BuildingIncom);
            // The next amount is shown only while a current state exists.
            if (self.CurrentState != null)
            {
                info.afterText = GetBubbleText(Values[Index + 1], BuildingIncom);
            }
        }
        protected string GetBubbleText(int value, Sprite resourse)
        {
            // Zero or negative values show nothing; otherwise any bonus the level controller adds
            // on top is shown separately, e.g. 20 with a total of 25 reads "20 + 5".
            if (value <= 0)
                return string.Empty;
            var bonus = game.CLevelController.Instance.UseAllIncomeResourcesBonus(resourse, value) - value;
            if (bonus > 0)
            {
                return $"{value} + {bonus}";
            }
            return value.ToString();
        }
    }
}
