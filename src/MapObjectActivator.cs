/*
 * When the scene starts, fires a configured UnityEvent if a named profile property is above zero.
 */
using UnityEngine;
using game;

public class MapObjectActivator : MonoBehaviour {

    [SerializeField]
    private string propertyString;
    [SerializeField]
    private UnityEngine.Events.UnityEvent activateEvent;

	void Start ()
    {
        if (ProfileManager.GetProperty(propertyString) > 0)
            activateEvent.Invoke();
	}
}
