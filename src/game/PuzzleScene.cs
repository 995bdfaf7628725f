/*
 * On Start, clears the saved puzzle_attention flag, saving the profile only when the flag was set.
 * Each OwlHolder under partsHolder then loads an owl from Owl/ plus the holder's name. A holder is
 * shown active when the profile property named after it is nonzero.
 */
using UnityEngine;

namespace game
{
    public class PuzzleScene : MonoBehaviour
    {
        public GameObject partsHolder;

        void Start()
        {
            if (ProfileManager.GetProperty("puzzle_attention") != 0)
            {
                ProfileManager.SetProperty("puzzle_attention", 0);
                ProfileManager.SaveProfile();
            }

            OwlHolder[] holders = partsHolder.GetComponentsInChildren<OwlHolder>();
            foreach (OwlHolder holder in holders)
            {
                holder.LoadOwl("Owl/" + holder.name);
                if (ProfileManager.GetProperty(holder.name) != 0)
                {
                    holder.SetOwlActive(true);
                }
            }
        }
    }
}
