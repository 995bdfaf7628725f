/*
 * Lists cursor kinds, from the system cursor to the game, hit, build, attack, heal and click
 * cursors.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// Типы курсора
    /// </summary>
    public enum CURSOR_TYPE
    {
        SYSTEM_CURSOR,
        GAME_CURSOR,
        HIT_CURSOR,
        FINGER_CURSOR,
        BUILD_CURSOR,
        ATTACK_CURSOR,
        HEAL_CURSOR,
        CLICK_CURSOR
    }
}
