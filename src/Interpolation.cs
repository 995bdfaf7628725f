/*
 * Moves a point along a cubic Bézier spline through the given waypoints at a set speed for each
 * segment. Callers read CurentPosition, CurentSpeed and CurentAcceliration while advancing the
 * returned enumerator once per frame. GetEnumerator checks the input and returns null when it
 * cannot be used. Otherwise FoolSpline builds two control points per waypoint gap and then
 * advances the curve parameter so the point covers roughly the segment speed in world units per
 * second. isActiv becomes true on the first MoveNext and false after the last step.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using game;

public class Interpolation
{
	public Vector3 CurentPosition { get; private set; }
	public Vector3 CurentSpeed { get; private set; }
	public Vector3 CurentAcceliration { get; private set; }

	public bool isActiv { get; private set; }

	public IEnumerator GetEnumerator(Vector3[] dots, float[] speeds)
	{
		isActiv = false;
		if (dots == null || speeds == null)
			return null;

		// At least three waypoints are required, because a closed path reads dots[1] and
		// dots[Length-2] and the tangent loop needs an interior point.
		if (dots.Length < 3)
			return null;

		// One speed per segment; any speeds beyond dots.Length-1 are ignored.
		if (speeds.Length < dots.Length - 1)
			return null;

		// Each speed divides dt and scales the parameter step, so any value below 0.000001 rejects
		// the whole path.
		foreach (float speed in speeds)
			if (speed < 0.000001f)
				return null;

		return FoolSpline(dots, speeds);
	}

	IEnumerator FoolSpline(Vector3[] dots, float[] speeds)
	{
		isActiv = true;

		// Waypoint i sits at index 3i, its incoming handle at 3i-1 and its outgoing handle at
		// 3i+1; for example, 4 waypoints give 10 points, with the waypoints at 0, 3, 6 and 9.
		Vector3[] AllDots = new Vector3[dots.Length * 3 - 2];
		float dist1, dist2;

		for (int i = 0; i < dots.Length; i++)
			AllDots[i * 3] = dots[i];

		dist1 = (dots[1] - dots[0]).magnitude;
		// An interior tangent is the chord dots[i+1]-dots[i-1], split by the lengths of the
		// neighbouring segments: with lengths 2 and 6, allDist is 16, so the handles are 2/16 and
		// 6/16 of the chord.
		for (int i = 1; i < dots.Length - 1; i++)
		{
			dist2 = (dots[i + 1] - dots[i]).magnitude;
			float allDist = (dist1 + dist2) * 2;
			Vector3 vel = dots[i + 1] - dots[i - 1];

			AllDots[i * 3 - 1] = dots[i] - dist1 / allDist * vel;
			AllDots[i * 3 + 1] = dots[i] + dist2 / allDist * vel;

			dist1 = dist2;
		}

		// On an open path each end handle coincides with its endpoint. When the first and last
		// points are equal, both end handles come from the shared direction
		// dots[1]-dots[Length-2], the chord between the seam's neighbours.
		if (dots[0] != dots[dots.Length - 1])
		{
			AllDots[1] = dots[0];
			AllDots[AllDots.Length - 2] = dots[dots.Length - 1];
		}
		else
		{
			// dist1 still holds the length of the last segment, left over from the final pass of
			// the loop.
			float start_dist = (dots[1] - dots[0]).magnitude;
			float all_dist = dist1 + start_dist;
			Vector3 vel0 = dots[1] - dots[dots.Length - 2];
			AllDots[AllDots.Length - 2] = dots[0] - dist1 / all_dist * vel0;
			AllDots[1] = dots[0] + start_dist / all_dist * vel0;
		}

		// The first step only publishes the start point; movement starts on the next step.
		CurentPosition = AllDots[0];
		yield return null;

		// dt holds the time left over from the previous segment. The first segment starts at t =
		// 0.005 * speed, and later segments start at (1 - t)/speed carried over, which is zero
		// once t was clamped to 1.
		float dt = 0.005f;
		int speedCounter = 0;
		int PointsCounter = 0;


		while (speedCounter < dots.Length - 1)
		{
			float t = dt * speeds[speedCounter];
			Vector3[] coef = CalculateCoefficientsForLerp(AllDots[PointsCounter], AllDots[PointsCounter + 1], AllDots[PointsCounter + 2],
													  AllDots[PointsCounter + 3]);

			while (t < 1)
			{
				// Frames with zero deltaTime, such as when timeScale is 0, leave the position
				// unchanged.
				if (Time.deltaTime > 0)
				{
					CurentSpeed = CubeLerpFirstDerivative(coef, t);
					CurentAcceliration = CubeLerpSecondDerivative(coef, t);

					// The parameter rate is speed divided by the tangent length: speed 2, tangent
					// length 8 and a 0.02 s frame advance t by 0.005.
					float tangentLength = CurentSpeed.magnitude;
					if (tangentLength != 0)
						t += Time.deltaTime * speeds[speedCounter] / tangentLength;
					else
					{
						// With a zero tangent, the step comes from the coefficient terms instead,
						// taking the smallest of the three per-axis results.
						Vector3 newSpeed = (-5 * coef[1] / 3 + new Vector3(3, 3, 3) * Mathf.Sqrt(Time.deltaTime * speeds[speedCounter]));
						newSpeed = new Vector3(newSpeed.x / coef[0].x, newSpeed.y / coef[0].y, newSpeed.z / coef[0].z);
						t += Mathf.Min(newSpeed.x, newSpeed.y, newSpeed.z);
					}

					if (t > 1)
						t = 1;

					CurentPosition = CubeLerp(coef, t);
				}

				yield return null;
			}
			// Snap to the exact end waypoint before moving to the next segment's four points.
			CurentPosition = AllDots[PointsCounter + 3];
			dt = (1 - t) / speeds[speedCounter];

			speedCounter++;
			PointsCounter += 3;
		}

		// One last yield keeps isActiv true for the frame in which the final point is reached.
		yield return null;
		isActiv = false;
	}



	static Vector3 CubeLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
	{
		return CubeLerp(CalculateCoefficientsForLerp(A, B, C, D), t);
	}
	/// <summary>
	/// Returns power-basis coefficients [t³, t², t, 1] of the Bézier A,B,C,D, so the curve
	/// evaluates to A at t=0 and to D at t=1.
	/// </summary>
	static Vector3[] CalculateCoefficientsForLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
	{
		return new Vector3[]
		{
			new Vector3(D.x - A.x + 3.0f * (B.x - C.x),
						D.y - A.y + 3.0f * (B.y - C.y),
						D.z - A.z + 3.0f * (B.z - C.z)),

			new Vector3((A.x + C.x - B.x - B.x) * 3.0f, (A.y + C.y - B.y - B.y) * 3.0f, (A.z + C.z - B.z - B.z) * 3.0f),

			new Vector3((B.x - A.x) * 3.0f, (B.y - A.y) * 3.0f, (B.z - A.z) * 3.0f),

			A
		};
	}

	/// <summary>
	/// Computes 6·a·t + 2·b.
	/// </summary>
	static Vector3 CubeLerpSecondDerivative(Vector3[] Coeff, float t)
	{
		return Coeff[0] * (t * 6.0f) + Coeff[1] + Coeff[1];
	}
	/// <summary>
	/// Horner form of 3·a·t² + 2·b·t + c.
	/// </summary>
	static Vector3 CubeLerpFirstDerivative(Vector3[] Coeff, float t)
	{
		return (Coeff[0] * (t + t + t) + Coeff[1] + Coeff[1]) * t + Coeff[2];
	}
	/// <summary>
	/// Horner evaluation of a·t³ + b·t² + c·t + d.
	/// </summary>
	static Vector3 CubeLerp(Vector3[] Coeff, float t)
	{
		return ((Coeff[0] * t + Coeff[1]) * t + Coeff[2]) * t + Coeff[3];
	}
}
