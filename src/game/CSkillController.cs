/*
 * Applies the one-off effect of a chosen skill. A switch sends each SkillType to a handler that
 * lowers state prices on matching level objects, adds a percent income bonus for a resource,
 * speeds up trains or units, or shifts the level timer. The discount helpers walk
 * CLevelController.Instance.LevelObjectsList, match objects by exact Name, and rewrite each
 * State's Price.Resources in place, so a repeated call applies its factor again. The class keeps
 * no state of its own and only reaches objects that exist at the moment of the call.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    class CSkillController
    {
        public static void ActivateSkill(SkillType type)
        {
            // A SkillType without a case here does nothing.
            switch (type)
            {
                case SkillType.bonus_worker:
                    ActivateWorkerBonus();
                    break;
                case SkillType.bonus_house:
                    ActivateHouseBonus();
                    break;
                case SkillType.bonus_trader:
                    ActivateTraderBonus();
                    break;
                case SkillType.bonus_wood:
                    ActivateWoodBonus();
                    break;
                case SkillType.bonus_food:
                    ActivateFoodBonus();
                    break;
                case SkillType.bonus_metal:
                    ActivateMetalBonus();
                    break;
                case SkillType.bonus_coal:
                    ActivateCoalBonus();
                    break;
                case SkillType.bonus_setteler:
                    ActivateSettlersBonus();
                    break;
                case SkillType.bonus_loot:
                    ActivateLootBonus();
                    break;
                case SkillType.bonus_train:
                    ActivateTrainBonus();
                    break;
                case SkillType.bonus_speed:
                    ActivateSpeedBonus();
                    break;
                case SkillType.bonus_time:
                    ActivateTimeBonus();
                    break;
            }
        }

        public static void ActivateWorkerBonus()
        {
            // Every state of each object named "castle" is cut to 70/100 of its price.
            DiscontToBuildings("castle", 30);
        }

        public static void ActivateHouseBonus()
        {
            AddResourseBonus(3, 10);
        }

        public static void ActivateTraderBonus()
        {
            DiscontToStateChoice("market", 20);
        }

        public static void ActivateWoodBonus()
        {
            AddResourseBonus(2, 10);
        }

        public static void ActivateFoodBonus()
        {
            AddResourseBonus(0, 10);
        }

        public static void ActivateMetalBonus()
        {
            AddResourseBonus(1, 10);
        }
        public static void ActivateCoalBonus()
        {
            // Both of the first two entries of additionalResources get +10% income, so the list
            // must hold at least two.
            AddAdditionalResourceBonus(0, 10);
            AddAdditionalResourceBonus(1, 10);
        }
        public static void ActivateSettlersBonus()
        {
            List<string> list = new List<string> {
                "indian", "WorkerInCage", "farmer", "IndeanPisantGenerator", "PisantGenerator" };
            // Each of the five names gets its own pass over the level objects, each with a 20%
            // discount.
            list.ForEach(n => 
                DiscontToBuildings(n, 20)
            );
        }

        public static void ActivateLootBonus()
        {
            DiscontToStateChoice("market_tools", 10);
        }

        public static void ActivateTrainBonus()
        {
            // Only trains already in the scene are changed; trains spawned later keep their own
            // maxSpeed. A second call compounds: 1.2 * 1.2 = 1.44 times the speed before the first
            // call.
            foreach (Train train in Object.FindObjectsOfType<Train>())
            {
                train.maxSpeed *= 1.2f;
            }
        }

        public static void ActivateSpeedBonus()
        {
            CUnitController.Instance.SpeedUpByPercent(20);
        }

        public static void ActivateTimeBonus()
        {
            CLevelTiming.Instance.ChangeCurentTimer(-15);
        }

        private static void AddResourseBonus(int index, int persent)
        {
            // The index selects from ResourceList.BaseResources, so each Activate*Bonus that calls
            // this picks its resource by position in that list.
            CLevelController.Instance.AddBonusIncomeResourcePercent(ResourceList.BaseResources[index], persent);
        }

        private static void AddAdditionalResourceBonus(int index, int persent)
        {
            var list = RequiredResourcesList.Get();
            CLevelController.Instance.AddBonusIncomeResourcePercent(list.additionalResources[index], persent);
        }

        private static void DiscontToBuildings(string name, int percent)
        {
            foreach (InteractableObject interactable in CLevelController.Instance.LevelObjectsList)
            {
                // Null entries are skipped, and the name must match exactly.
                if (interactable == null || interactable.Name != name)
                {
                    continue;
                }
                DiscontToStats(interactable.stateController.GetStates, percent);
            }
        }

        /// <summary>
        /// Only objects with the given name and a MultipleStateChoice get the discount.
        /// </summary>
        private static void DiscontToStateChoice(string name, int percent)
        {
            foreach (InteractableObject interactable in CLevelController.Instance.LevelObjectsList)
            {
                if (interactable == null || interactable.Name != name)
                {
                    continue;
                }
                MultipleStateChoice choice = interactable.GetComponent<MultipleStateChoice>();
                if (!choice)
                {
                    continue;
                }
                // Discounts the choice's Cases, not the states of the object's own state
                // controller.
                DiscontToStats(choice.Cases, percent);
            }
        }

        private static void DiscontToStats(List<State> getStates, int percent)
        {
            foreach (State s in getStates)
            {
                // Multiplies first and then divides, e.g. with a percent of 20 the price becomes
                // Resources * 80 / 100.
                s.Price.Resources = s.Price.Resources * (100 - percent) / 100;
            }
        }
    }
}
