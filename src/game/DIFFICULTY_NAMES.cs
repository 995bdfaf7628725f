/*
 * Serializable difficulty levels. NORMAL comes first, so it is 0 and the default of an unset
 * field.
 */
using System;

namespace game
{
    /// <summary>
    /// Уровни сложности
    /// </summary>
    [Serializable]
    public enum DIFFICULTY_NAMES
    {
        NORMAL,
        EASY,
        HARD
    }
}
