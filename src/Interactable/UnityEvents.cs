/*
 * Serializable event types carrying a float or a Train, for assignment in the inspector.
 */
using System;
using UnityEngine.Events;

namespace Interactable
{
    [Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {
    }

    [Serializable]
    public class UnityEventTrain : UnityEvent<Train>
    {
    }
}
