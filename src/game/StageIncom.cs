/*
 * Wraps one ResourceList in a serializable struct for a stage's income.
 */
using System;

namespace game
{
    [Serializable]
    public struct StageIncom
    {
        public ResourceList Resources;
    }
}
