/*
 * Pulses alpha between MinAlpha and MaxAlpha using unscaled time. The value goes to the
 * SpriteRenderer's colour, or to the CanvasGroup's alpha when there is no sprite. Each half cycle
 * lasts CycleTime seconds, after which the direction flips.
 */
using UnityEngine;

using System;

public class AlphaBlinker : MonoBehaviour
{
	public bool randomStartAlpha;

	public float MinAlpha = 0.2f;
	public float MaxAlpha = 1f;

	public float CycleTime = 4;

	Color startColor;

	SpriteRenderer sprite;
	CanvasGroup group;

	float curTime;
	float curDir = 1;
	float curAlpha;
	float curAlphaDelta;
	void Start(){
		sprite = GetComponent<SpriteRenderer>();
		group = GetComponent<CanvasGroup>();
		if (sprite != null)
		{
			startColor = sprite.color;
		}

		if (randomStartAlpha)
		{
			// Random start: alpha is drawn uniformly from 0 to MaxAlpha, raised to at least
			// MinAlpha, and set rising. The timer is set so the rise ends near MaxAlpha; with Min
			// 0.2, Max 1, CycleTime 4 and a start of 0.6, the lag is 2 s.
			float newRandAlpha = (float)rand.NextDouble() * MaxAlpha;
			newRandAlpha = Mathf.Max(newRandAlpha, MinAlpha);
			UpdateStartColor(newRandAlpha);
            
			float lagTime = ((MaxAlpha - newRandAlpha) / (MaxAlpha - MinAlpha)) * CycleTime;

			curAlpha = newRandAlpha;
			curDir = 1f;
			curTime = lagTime;
			curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
		}
		else
		{
			StartAlphaCycle();
		}
		
	}
	void UpdateStartColor(float alpha){
		startColor.a = alpha;

		if (sprite != null)
		{
			sprite.color = startColor;
		}
		else if (group != null)
		{
			group.alpha = startColor.a;
		}
	}

	void OnAlphaUpdate(float alpha)
	{
		UpdateStartColor(alpha);
	}


	/// <summary>
	/// The default cycle starts at full alpha and falls; curAlphaDelta is the change per second
	/// that spans the range in one CycleTime.
	/// </summary>
	private void StartAlphaCycle()
	{
		randomStartAlpha = false;
		curAlpha = MaxAlpha;
		curTime = CycleTime;
		curDir = -1;
		curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
	}

	void Update()
	{
		// Unscaled time keeps the blinking going while timeScale is 0.
		curTime -= Time.unscaledDeltaTime;
		if (curTime <= 0)
		{
			curTime = CycleTime;
			curDir *= -1;
		}
		curAlpha += curDir * curAlphaDelta * Time.unscaledDeltaTime;
		// The clamp holds alpha at a bound if it reaches that bound before the timer flips
		// direction.
		curAlpha = Mathf.Clamp(curAlpha, MinAlpha, MaxAlpha);

		OnAlphaUpdate(curAlpha);
	}

	private static System.Random rand = new System.Random();

}
