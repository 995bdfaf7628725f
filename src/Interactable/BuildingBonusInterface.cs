/*
 * Keeps a bonus value, a resource sprite and a building name as serialized inspector fields.
 */
using UnityEngine;

namespace Interactable
{
    public class BuildingBonusInterface : MonoBehaviour
    {
        [SerializeField]
        private float value;
        [SerializeField]
        private Sprite resourse;
        [SerializeField]
        private string buildingsName;

        public void SetBonus(float value)
        {

        }
    }
}
