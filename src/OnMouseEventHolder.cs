/*
 * Forwards Unity's mouse-down, mouse-up, enter and exit callbacks for this object to serialized
 * UnityEvents set up in the Inspector. Unity sends these callbacks only to objects with a
 * collider, and this component does not add one.
 */
using UnityEngine;
using UnityEngine.Events;




public class OnMouseEventHolder : MonoBehaviour {
    
    [SerializeField]
    UnityEvent OnMouseDownEvent = new UnityEvent();

    [SerializeField]
    UnityEvent OnMouseUpEvent = new UnityEvent();

    [SerializeField]
    UnityEvent OnMouseEnterEvent = new UnityEvent();

    [SerializeField]
    UnityEvent OnMouseExitEvent = new UnityEvent();



    void OnMouseDown()
    {
        OnMouseDownEvent.Invoke();
    }

    void OnMouseUp()
    {
        OnMouseUpEvent.Invoke();
    }

    void OnMouseEnter()
    {
        OnMouseEnterEvent.Invoke();
    }

    void OnMouseExit()
    {
        OnMouseExitEvent.Invoke();
    }
}
