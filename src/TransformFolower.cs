/*
 * Each frame, places the object at VirtualParent's position plus a fixed world offset, ignoring
 * that parent's rotation and scale; it removes itself when no parent is assigned.
 */
using UnityEngine;

public class TransformFolower : MonoBehaviour
{
	[SerializeField]
	Transform VirtualParent;

	[SerializeField]
	Vector3 VirtualLocalPosition;
	
	void Start()
	{
		if (VirtualParent == null)
		{
			Destroy(this);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		// Destroy in Start takes effect after this frame's Update, and the parent may be destroyed later.
		if (VirtualParent)
			this.transform.position = VirtualParent.position + VirtualLocalPosition;
	}
}
