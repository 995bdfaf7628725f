/*
 * Behaviour with empty hooks; attaching it adds a PolygonCollider2D through RequireComponent.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class MouseSimpleInteraction : MonoBehaviour
{
	// Start запускается перед первым запуском Update.
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
