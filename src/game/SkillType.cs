/*
 * Skill bonuses numbered from 0 in order. bonus_none comes first, so an unset field holds no
 * bonus.
 */
using UnityEngine;

namespace game
{
    public enum SkillType
    {
        bonus_none,
        bonus_worker,
        bonus_wood,
        bonus_setteler,
        bonus_house,
        bonus_food,
        bonus_train,
        bonus_coal,
        bonus_trader,
        bonus_metal,
        bonus_speed,
        bonus_loot,
        bonus_time,
    }
}
