/*
 * A collectible puzzle piece for each level, remembered in the profile under "Owl_" plus the level
 * number. On load, a piece already collected completes its interactable stage and hides. Clicking
 * it shows the puzzle panel for four seconds, marks the first-ever pickup and saves the profile.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class PuzzlePart : MonoBehaviour
    {
        private IEnumerator Start()
        {
            // Level number 0 skips the check, so the piece stays as it is.
            if (GameController.CurrentLevelNumber == 0)
                yield break;
            yield return null; // Ожидание инициализации профиля
            if (ProfileManager.GetProperty($"Owl_{GameController.CurrentLevelNumber}") != 0)
            {
                GetComponent<InteractableObject>().StageProgress(1f);
                gameObject.SetActive(false);
            }
        }

        public static IEnumerator showPanel(GameObject panel)
        {
            panel.SetActive(true);
            yield return new WaitForSeconds(4);
            panel.SetActive(false);
        }

        public void OnMouseUp()
        {
            // Clicks are ignored while the game is paused.
            if (Time.timeScale == 0f)
                return;
            var new_puzzle_panel = CLevelController.Instance.transform.Find("new_puzzle_panel");
            if (ProfileManager.GetProperty("first_puzzle") == 0)
            {
                ProfileManager.SetProperty("first_puzzle", 1);
                ProfileManager.SetProperty("puzzle_attention", 1);
                new_puzzle_panel.Find("first_text").gameObject.SetActive(true);
            }

            StartCoroutine(showPanel(new_puzzle_panel.gameObject));

            ProfileManager.SetProperty($"Owl_{GameController.CurrentLevelNumber}", 1);
            ProfileManager.SaveProfile();
        }
    }
}
