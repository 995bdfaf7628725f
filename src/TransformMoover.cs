/*
 * Starts a MoveCurves coroutine that carries this object to the target's position at the moment of
 * the call, along a parabola or a straight line.
 */
using UnityEngine;
using game;

public class TransformMoover : MonoBehaviour
{
	public float Speed = 5f;


	public void JumpTo(Transform target)
	{
		StartCoroutine(MoveCurves.Parabola(transform, target.position, Speed));
	}
	public void MoveTo(Transform target)
	{
		StartCoroutine(MoveCurves.Line(transform, target.position, Speed));
	}
}
