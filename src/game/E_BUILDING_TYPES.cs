/*
 * Lists building kinds. Values run from 0 in declared order, so inserting a kind in the middle
 * shifts the numeric value of every later kind.
 */
using UnityEngine;

namespace game
{
        /// <summary>
        /// Типы зданий
        /// </summary>
        public enum E_BUILDING_TYPES
        {
            E_FARM,//Ферма
            E_MILL,//Мельница
            E_LUMBERCAMP,//Лесоповал
            E_MINE,//Шахта
            E_SUN_TOWER, //солнечная
            E_WIND_TOWER,//Ветряная
            E_SNOW_TOWER,//Снежная
            E_LIGHTNING_TOWER,//Молниевая
            E_TOWER,
            E_JEWELLERY,//Ювелирная мастерская

		};
}
