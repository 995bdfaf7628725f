/*
 * Picks one random speed between minSpeed and maxSpeed when the behaviour is created. It writes
 * that value to the speed float on each state entry and sets transitionIndex to 1 on every update.
 */
using UnityEngine;

public class StartRandomSetting : StateMachineBehaviour
{
	public float minSpeed = 0.9f;
	public float maxSpeed = 1.2f;

	private float speed;

	void Awake()
	{
		speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
	}

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetFloat("speed", speed);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("transitionIndex", 1);
	}
}
