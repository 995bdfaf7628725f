using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Coroutines that carry a transform to a target at a given speed (units per second), along a
    /// jump arc or a straight line.
    /// </summary>
    public static class MoveCurves
    {
        // Height of the arc as a share of the jump's length.
        const float JUMP_HEIGHT = 0.5f;

        public static IEnumerator Parabola(Transform t, Vector3 target, float speed)
        {
            Vector3 start = t.position;
            float length = (target - start).magnitude;
            float height = length * JUMP_HEIGHT;

            for (float p = 0; p < 1; p += Time.deltaTime * speed / Mathf.Max(length, 0.01f))
            {
                t.position = Vector3.Lerp(start, target, p) + Vector3.up * height * 4 * p * (1 - p);
                yield return null;
            }
            t.position = target;
        }

        public static IEnumerator Line(Transform t, Vector3 target, float speed)
        {
            Vector3 start = t.position;
            float length = (target - start).magnitude;

            for (float p = 0; p < 1; p += Time.deltaTime * speed / Mathf.Max(length, 0.01f))
            {
                t.position = Vector3.Lerp(start, target, p);
                yield return null;
            }
            t.position = target;
        }
    }
}
