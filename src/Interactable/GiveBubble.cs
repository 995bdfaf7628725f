/*
 * Fills the object's bubble with an income sprite and two entries of Texts: the one at Index as
 * the current text and the next one after it. IndexUpdate shifts Index and clamps it, so Texts
 * needs at least two entries.
 */
using UnityEngine;

namespace Interactable
{
    public class GiveBubble : ObjectComponent
    {
        [SerializeField]
        Sprite BuildingIncom;
        [SerializeField]
        private string[] Texts = new string[] { "","" };
        private int Index;
        private InteractableObject self;

        public void IndexUpdate(int inc)
        {
            Index += inc;
            if(Index < 0)
            {
                Index = 0;
                return;
            }
            if(Index >= Texts.Length - 1)
            {
                // At or past the last entry it goes back to the second-last, e.g. length 2 gives
                // index 0.
                Index = Texts.Length - 2;
            }
        }

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
        }

        private void OnBubbleInfoUpdate(game.BubbleInfo info)
        {
            info.buildingIncom = BuildingIncom;
            info.nowText = Texts[Index];
            info.afterText = Texts[Index + 1];
        }
    }
}
