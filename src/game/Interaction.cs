/*
 * Holds two inspector events: StartInteraction of type UnityEventFloat and a plain UnityEvent,
 * EndInteraction.
 */
using System;

namespace game
{
    [Serializable]
    public struct Interaction
    {
        public UnityEventFloat   StartInteraction;
        public UnityEngine.Events.UnityEvent        EndInteraction;
    }
}
