/*
 * Raises one of two serialized UnityEvents whenever the application gains or loses focus, so
 * reactions can be wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnFocusChangeEventHolder : MonoBehaviour
{
    [SerializeField]
    UnityEvent OnLoseFocus = new UnityEvent();

    [SerializeField]
    UnityEvent OnSetFocus = new UnityEvent();



    void OnApplicationFocus(bool focus)
    {
        (focus ? OnSetFocus : OnLoseFocus).Invoke();
    }
}
