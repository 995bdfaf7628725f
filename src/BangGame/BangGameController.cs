using UnityEngine;

namespace BangGame
{
    /// <summary>
    /// Runs a round of the shooting gallery: the round's timer starts with the scene, and when it
    /// runs out the round ends and no more targets appear.
    /// </summary>
    public class BangGameController : MonoBehaviour
    {
        [SerializeField]
        private CountDownTimer timer; // the round's timer
        [SerializeField]
        private float roundTime = 60; // round length in seconds

        void Start()
        {
            timer.StartTimer(roundTime, EndRound);
        }

        private void EndRound()
        {
            GetComponent<TargetController>().enabled = false;
        }
    }
}
