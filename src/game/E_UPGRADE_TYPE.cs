/*
 * Upgrade kinds, numbered from 0 in declared order, covering houses, resources, trains and
 * individual buildings. E_MAX_UPGRADE is 7 and has entries after it, so it is not the count.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// Способы улучшения
    /// </summary>
    public enum E_UPGRADE_TYPE
    {
        E_HOME_UPGRADE,
        E_FOOD_UPGRADE,
        E_WOOD_UPGRADE,
        E_IRON_UPGRADE,
        E_0_UPGRADE,
        E_WORKER_UPGRADE,
        E_WIGVAM_UPGRADE,
        E_MAX_UPGRADE,
        E_SHERIF_UPGRADE,
        E_TRAIN_FOOD_UPGRADE,
        E_TRAIN_WOOD_UPGRADE,
        E_TRAIN_IRON_UPGRADE,
        E_BANK_UPGRADE,
        E_POST_UPGRADE,
        E_ARMORY_UPGRADE,
        E_VIGVAM_ROSES_UPGRADE,
        E_WORKSHOP_UPGRADE,
        E_GOLD_MINE_UPGRADE,
        E_BAKERY_UPGRADE
    };
}
