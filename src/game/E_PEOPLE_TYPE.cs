/*
 * Character kinds, numbered from 0 in order. RequiredWorker and IUniversalWorker use them to name
 * a worker type.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// Типы персонажей
    /// </summary>
    public enum E_PEOPLE_TYPE
    {
        E_WORKER,
        E_HERO_MAN,
        E_TIME,
        E_HERO_WOMAN,
        E_CLICK,
        E_SHERIF,
		E_ENGINEER,
		E_INDIAN,
		E_PEASANT_INDIAN,
		E_PEASANT,
		E_GARDENER,
		E_BANDIT,
		E_TRADER_FEMALE,
		E_UNKNOWN_SAMURAI,
		// The plain worker, counted by WorkerCountText
		E_ADULT = E_WORKER
	};
}
