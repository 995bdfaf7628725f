/*
 * Forwards bonus income changes to the level controller, using its Resourse sprite to name the
 * resource; the public int methods suit UnityEvent wiring.
 */
using UnityEngine;

namespace game
{
    public class ResourseProfitChanger : MonoBehaviour
    {
        public Sprite Resourse;
        public void AddBonusIncomeResource(int count)
        {
            CLevelController.Instance.AddBonusIncomeResource(Resourse, count);
        }

        public void AddBonusIncomePercent(int persent)
        {
            CLevelController.Instance.AddBonusIncomeResourcePercent(Resourse, persent);
        }
    }
}
