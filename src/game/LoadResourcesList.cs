/*
 * Holds an Inspector-assigned sprite array. Both serialization callbacks are empty, so nothing
 * extra happens around serialization.
 */
using UnityEngine;

namespace game
{
    public class LoadResourcesList : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        private Sprite[] BaseResources;

        public void OnAfterDeserialize() { }
        public void OnBeforeSerialize() { }
    }
}
