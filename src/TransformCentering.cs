/*
 * Moves its object to the world origin once, then removes itself.
 */
using UnityEngine;

public class TransformCentering : MonoBehaviour {

	void Start()
	{
		transform.position = Vector3.zero;
		Destroy(this);
	}
}
