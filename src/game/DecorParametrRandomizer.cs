/*
 * At start, snaps x and y down to a 0.01 grid, sets z to y times CommonIncludes.PlaneAngle, and
 * gives every CImageHolder beneath one shared random start time.
 */
using UnityEngine;

namespace game
{
public class DecorParametrRandomizer : MonoBehaviour 
	{

		// Use this for initialization
		void Start()
		{
			transform.position = RoundImagePosition(transform.position);
			SetRandomImage();
		}

		Vector3 RoundImagePosition(Vector3 position)
		{
			// Floor, not rounding: 1.237 becomes 1.23 and -1.231 becomes -1.24. A hair is added
			// first, so a value already on the grid whose float times 100 falls just short stays.
			position *= 100;

			position = new Vector3(Mathf.Floor(position.x + 0.001f), Mathf.Floor(position.y + 0.001f), 0);

			position /= 100;

			position.z = position.y * CommonIncludes.PlaneAngle;

			return position;
		}

		void SetRandomImage()
		{

			float start_time = UnityEngine.Random.value;

			foreach (CImageHolder anim in GetComponentsInChildren<CImageHolder>())
			{
				anim.SetTime(start_time);
			}
		}



	}
}
