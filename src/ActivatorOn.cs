/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing when it is attached.
 */
using UnityEngine;

public class ActivatorOn : MonoBehaviour
{	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
