/*
 * Lists the language a build targets, as four plain values numbered from 0.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// Язык сборки
    /// </summary>
    public enum BUILD_LANG
    {
        ENG,
        RUS,
        DCH,
        KOR
    }
}
