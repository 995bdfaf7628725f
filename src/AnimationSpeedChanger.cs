/*
 * Sets the Animator's playback speed once at start.
 */
using UnityEngine;

public class AnimationSpeedChanger : MonoBehaviour {

	public float speed = 1;

	// Use this for initialization
	void Start () 
	{
		GetComponent<Animator>().speed=speed;
	}
}
