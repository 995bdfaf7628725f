/*
 * On entering its Animator state, picks a weighted random index from probabilities and writes
 * index+1 to the transitionIndex integer parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomNextAnimation : StateMachineBehaviour {
	private float[] probabilitiesSum;
	private int count;

	public List<float> probabilities = new List<float>();

	void Awake () {

		count = probabilities.Count;
        if (count <= 0)
            return;

		// Prefix sums: weights 1 and 3 give [1, 4], so a roll in [0,1) picks index 0 and a roll in
		// [1,4) picks index 1.
		probabilitiesSum = new float[count];

		probabilitiesSum[0] = probabilities[0];
		for (int i = 1; i < count; i++)
		{
			probabilitiesSum[i] = probabilitiesSum[i - 1] + probabilities[i];
		}

	}

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        OnState(animator);
    }

    private void OnState(Animator animator)
    {
        if (count <= 0)
        {
            return;
        }


        // The float overload of Range returns a value between 0 and the total weight; if no bucket
        // matches, index stays 0.
        float prob = Random.Range(0, probabilitiesSum[count - 1]);

        int index = 0;
        for (int i = 0; i < count; i++)
        {
            if (prob < probabilitiesSum[i])
            {
                index = i;
                break;
            }
        }

        animator.SetInteger("transitionIndex", index + 1);

    }
}
