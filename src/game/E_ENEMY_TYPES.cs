/*
 * Enemy kinds, numbered from 0 in declared order.
 */
using UnityEngine;

namespace game
{
        /// <summary>
        /// Типы врагов
        /// </summary>
        public enum E_ENEMY_TYPES
        {
			ENEMY_SPIRIT,
			ENEMY_GOBLIN,
			ENEMY_GOLEM,
			ENEMY_BOSS,
			ENEMY_FISH,
			ENEMY_SARACIN
		};
}
