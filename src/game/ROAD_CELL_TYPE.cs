/*
 * Cell kinds as bit flags. ROAD 1, WALL 2 and BUILDING 4 can be combined, so a cell marked ROAD |
 * BUILDING holds 5, while None is 0.
 */
using System;


namespace game
{
    [Serializable]
    [Flags]
    /// <summary>
    /// Класс типа клетки
    /// </summary>
    public enum ROAD_CELL_TYPE
    {
        None        = 0,
        EMPTY       = None,
        /// <summary>
        /// Дорога
        /// </summary>
        ROAD        = 1,
        /// <summary>
        /// Стена
        /// </summary>
        WALL        = 2,
        /// <summary>
        /// Здание
        /// </summary>
        BUILDING    = 4
    }
}
