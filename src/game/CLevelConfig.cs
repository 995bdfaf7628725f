/*
 * Holds per-level settings taken from the Unity inspector: how many upgrades each building or
 * resource line allows, the worker upgrade count, start resources, objectives, skills, an
 * end-level event and the next cartoon name. Awake publishes the component through the static
 * Instance so other code can reach it without a reference, and the last one to wake replaces any
 * earlier one. Upgrade counts are read and written by upgrade type through a pair of switches.
 * Gold_time asks the levels-wide config for the time of the current level at the current profile
 * difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
public class CLevelConfig : MonoBehaviour
{
    [Header("Upgrade")]
    public int home_upgrade_count;
    public int food_upgrade_count;
    public int wood_upgrade_count;
    public int iron_upgrade_count;
    /// <summary>
    /// These start at one allowed upgrade unless the inspector overrides them, while the four
    /// counts above default to zero.
    /// </summary>
    public int wigvam_upgrade_count = 1;
    public int sherif_upgrade_count = 1;
    public int bank_upgrade_count = 1;
    public int post_upgrade_count = 1;
    public int armory_upgrade_count = 1;
    public int workshop_upgrade_count = 1;
    public int vigvam_roses_upgrade_count = 1;
    public int gold_mine_upgrade_count = 1;
    public int train_food_upgrade_count = 1;
    public int train_wood_upgrade_count = 1;
    public int train_iron_upgrade_count = 1;

    [Header("Worker count")]
    public int worker_upgrade_count = 2;


    [Header("Resource")]
    public ResourceList start_resorce;

    [Header("Objectives")]
    public List<CObective> objectives;

    [Header("Skills")]
    public List<Skill> skills;

    [Header("End Level")]
    public UnityEngine.Events.UnityEvent EndLevelEvent;

    [Header("MUSIC")]

    [Header("CARTOON")]
    public String next_cartoon = "";
    public static CLevelConfig Instance { get; private set; }
    /// <summary>
    /// Evaluated on every read, so it follows the current level number and profile difficulty at
    /// the moment it is asked.
    /// </summary>
    public static float Gold_time
    {
        get {
            // Falls back to a fixed 550 when no levels-wide config instance exists, so the getter
            // never dereferences a missing singleton.
            if (!CLevelsConfig.Instance) return 550.0f;
            DIFFICULTY_NAMES diff = ProfileManager.CurrentProfileDifficulty;
            return CLevelsConfig.Instance.GetGoldTime(GameController.CurrentLevelNumber, diff);

        }
    }
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Maps an upgrade type to its inspector field. Two pseudo-types have fixed answers:
    /// E_0_UPGRADE gives 0 and E_MAX_UPGRADE gives int.MaxValue / 2, which is 1073741823. Any type
    /// without a case also gives 0.
    /// </summary>
    public int GetUprgadeCountByType(E_UPGRADE_TYPE type)
    {

        switch (type)
        {
            case E_UPGRADE_TYPE.E_HOME_UPGRADE:
                return home_upgrade_count;
            case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
                return food_upgrade_count;
            case E_UPGRADE_TYPE.E_WORKER_UPGRADE:
                // One is subtracted here, so a stored 3 is reported as 2.
                return worker_upgrade_count - 1;
            case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
                return wood_upgrade_count;
            case E_UPGRADE_TYPE.E_IRON_UPGRADE:
                return iron_upgrade_count;
            case E_UPGRADE_TYPE.E_WIGVAM_UPGRADE:
                return wigvam_upgrade_count;
            case E_UPGRADE_TYPE.E_SHERIF_UPGRADE:
                return sherif_upgrade_count;
            case E_UPGRADE_TYPE.E_TRAIN_FOOD_UPGRADE:
                return train_food_upgrade_count;
            case E_UPGRADE_TYPE.E_TRAIN_IRON_UPGRADE:
                return train_iron_upgrade_count;
            case E_UPGRADE_TYPE.E_TRAIN_WOOD_UPGRADE:
                return train_wood_upgrade_count;
            case E_UPGRADE_TYPE.E_BANK_UPGRADE:
                return bank_upgrade_count;
            case E_UPGRADE_TYPE.E_POST_UPGRADE:
                return post_upgrade_count;
            case E_UPGRADE_TYPE.E_ARMORY_UPGRADE:
                return armory_upgrade_count;
            case E_UPGRADE_TYPE.E_WORKSHOP_UPGRADE:
                return workshop_upgrade_count;
            case E_UPGRADE_TYPE.E_VIGVAM_ROSES_UPGRADE:
                return vigvam_roses_upgrade_count;
            case E_UPGRADE_TYPE.E_GOLD_MINE_UPGRADE:
                return gold_mine_upgrade_count;
            case E_UPGRADE_TYPE.E_0_UPGRADE:
                return 0;
            case E_UPGRADE_TYPE.E_MAX_UPGRADE:
                return int.MaxValue / 2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only home, food, wood, iron and the three train counts can be written. Any other type,
    /// including the worker type, leaves every field unchanged. Values are stored as given, with no
    /// offset.
    /// </summary>
    public void SetUprgadeCountByType(E_UPGRADE_TYPE type, int value)
    {
        switch (type)
        {
            case E_UPGRADE_TYPE.E_HOME_UPGRADE:
                home_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
                food_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
                wood_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_IRON_UPGRADE:
                iron_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_TRAIN_FOOD_UPGRADE:
                train_food_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_TRAIN_IRON_UPGRADE:
                train_iron_upgrade_count = value;
                break;
            case E_UPGRADE_TYPE.E_TRAIN_WOOD_UPGRADE:
                train_wood_upgrade_count = value;
                break;
        }
    }
}
}
