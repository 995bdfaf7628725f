/*
 * Keeps a count of stored resources for a rail station. When the station is not free, it spends
 * one to fire onTrainFeeded. The count is shown on a child TextMeshPro, in red at zero or below.
 */
using game;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
namespace Interactable{
    [RequireComponent(typeof(RailStation))]
    public class TrainFeeder : MonoBehaviour
    {
        [SerializeField] UnityEvent onTrainFeeded;

        int resourceCount = 0;

        TextMeshPro counterText;
        RailStation linkedStation;
        void Start()
        {
            linkedStation = GetComponent<RailStation>();
            counterText = GetComponentInChildren<TextMeshPro>();
            UpdateCounterView();
        }

        public void TryToFeedTheTrain() {
            // A FREE station ends the call without spending anything.
            if (linkedStation.State == E_RAIL_OBJECT_STATE.FREE) {
                return;
            }

            if (resourceCount > 0) {
                onTrainFeeded.Invoke();
                AddCount(-1);
            }
        }

        /// <summary>
        /// Negative values subtract, and the total has no lower or upper bound.
        /// </summary>
        public void AddCount(int count) {
            resourceCount += count;
            UpdateCounterView();
        }

        void UpdateCounterView()
        {
            if (counterText == null) {
                return;
            }
            counterText.text = resourceCount.ToString();
            counterText.color = resourceCount <= 0 ? Color.red : Color.white;
        }
    }
}
