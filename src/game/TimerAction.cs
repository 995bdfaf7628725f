/*
 * A repeating countdown driven by Update: while not paused it reports progress as a fraction of
 * CountTime. At the end it resets, fires AfterCount, hides two sprites under "main_image", and
 * then pauses or starts over as IsPauseAfterCount says.
 */
using UnityEngine;
using UnityEngine.Events;
namespace game
{
    public class TimerAction : MonoBehaviour
    {
        [System.Serializable]
        public class UnityEventF : UnityEvent<float> { }

        public UnityEventF AfterStart;
        public UnityEvent AfterCount;
        public UnityEventF InCount;

        public bool IsPause;
        public bool IsPauseAfterCount;
        public float CountTime;

        private float curentTime = 0;

        public void PlayTimer()
        {
            IsPause = false;
            // Sends the time left: CountTime 4 with 1 second elapsed sends 3.
            AfterStart.Invoke(CountTime-curentTime);
        }

        public void PauseTimer()
        {
            IsPause = true;
        }

        public void ResetTimer()
        {
            curentTime = 0;
            // Keeps the pause state; StopTimer below resets without reporting and also pauses.
            InCount.Invoke(0);
        }

        public void StopTimer()
        {
            curentTime = 0;
            IsPause = true;
        }
        private void Update()
        {
            if (IsPause)
                return;
            curentTime += Time.deltaTime;
            // Not clamped: with CountTime 4, a last frame at 4.02 seconds reports 1.005.
            InCount.Invoke(curentTime / CountTime);
            if (curentTime >= CountTime)
            {
                curentTime = 0;
                AfterCount.Invoke();
                transform.Find("main_image").GetChild(0).GetComponentInChildren<SpriteRenderer>().enabled = false;
                transform.Find("main_image").GetChild(1).GetComponentInChildren<SpriteRenderer>().enabled = false;

                IsPause = IsPauseAfterCount;
            }

        }
    }
}
