/*
 * Build variant bits. Because the enum is marked Flags, a build can combine several of them:
 * STANDART | CHEATS is 10, and NONE is 0.
 */
using System;

namespace game
{
    /// <summary>
    /// Билд-ревизия игры
    /// Требуется для дифференцирования функционала
    /// </summary>
    [Serializable]
    [Flags]
    public enum BUILDS_TYPE
    {
        NONE        = 0,
        SURVEY      = 1,
        STANDART    = 2,
        COLLECTION  = 4,
        CHEATS      = 8,
        DEMO        = 16,
        MAP_CHEATS  = 32
    }
}
