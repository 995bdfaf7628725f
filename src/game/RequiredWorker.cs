/*
 * Names a worker type and an animation. Worker is NonSerialized, so it is never saved and is set
 * only at run time.
 */
using System;
using UnityEngine;

namespace game
{
    [Serializable]
    public struct RequiredWorker
    {
        public game.E_PEOPLE_TYPE workerType;
        public string   Animation;
        [NonSerialized] public game.IUniversalWorker Worker;
    }
}
