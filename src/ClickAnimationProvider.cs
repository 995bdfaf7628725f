/*
 * When the object is clicked, fires the configured Animator trigger and, only if that Animator is
 * enabled, raises a serialized UnityEvent; Start adds a BoxCollider2D because OnMouseDown needs a
 * collider.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickAnimationProvider : MonoBehaviour
{
	[SerializeField] string trigger = "Click";

	public UnityEvent onActiveAnimatorClickEvent;

	Animator animator;

	void Start()
	{
		gameObject.AddComponent<BoxCollider2D>();
		animator = GetComponent<Animator>();
	}

	void OnMouseDown()
	{
		if (animator)
		{
			animator.SetTrigger(trigger);

			if (animator.enabled)
			{
				onActiveAnimatorClickEvent.Invoke();
			}
		}	
	}
}
