using UnityEngine;

namespace game
{
    /// <summary>
    /// Sits on the dropped resource pile: Jumping makes the pile jump in an arc to a point beside
    /// the building that dropped it.
    /// </summary>
    public class Moover : MonoBehaviour
    {
        public float Speed = 5f;

        public void Jumping(Vector3 targetPosition)
        {
            StartCoroutine(MoveCurves.Parabola(transform, targetPosition, Speed));
        }
    }
}
