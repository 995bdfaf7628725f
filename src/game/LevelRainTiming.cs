/*
 * Drives a fill image from the level's tree regenerator. Start, run as a coroutine, finds the
 * first level object with a TreeRegenerator and destroys this object if there is none or if that
 * regenerator does not want an interface timer. Otherwise it listens to StartInteraction on states
 * 1 and 2, filling forward in the first and backward in the second.
 */
using System.Collections;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class LevelRainTiming : MonoBehaviour
    {
        [SerializeField] private Image _fillImage;
        
        private IEnumerator Start()
        {
            var treeRegenerator = CLevelController.Instance.LevelObjectsList
                .FirstOrDefault(o => o.GetComponent<TreeRegenerator>());

            if (treeRegenerator == null)
            {
                Destroy(gameObject);
                yield break;
            }
            
            if (!treeRegenerator.GetComponent<TreeRegenerator>().needInterfaceTimer)
            {
                Destroy(gameObject);
                yield break;
            }
            
            // Needs at least three states; t = 0.3 gives a fill of 0.3 in state 1 and 0.7 in state
            // 2.
            var states = treeRegenerator.stateController.GetStates;
            
            states[1].interaction.StartInteraction.AddListener(SetTimer);
            states[2].interaction.StartInteraction.AddListener(ReverseSetTimer);
        }

        private void SetTimer(float t)
        {
            _fillImage.fillAmount = t;
        }
        
        private void ReverseSetTimer(float t)
        {
            SetTimer(1 - t);
        }
    }
}
