/*
 * Adds the inspector value, cast to int, as a bonus income percent for the given resource sprite.
 */
using game;
using UnityEngine;

namespace Interactable
{
    public class BonusInterface : MonoBehaviour
    {
        [SerializeField]
        private float value;
        public void AddBonusResIncomByValue(Sprite res)
        {
            CLevelController.Instance.AddBonusIncomeResourcePercent(res, (int)value);
        }

    }
}
