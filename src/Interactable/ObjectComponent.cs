/*
 * Abstract base: each object component must implement OnStartObject, which the subclasses use for
 * setup.
 */
using UnityEngine;
namespace Interactable
{
    public abstract class ObjectComponent : MonoBehaviour, IObjectComponent
    {
        public abstract void OnStartObject();
    }
}
