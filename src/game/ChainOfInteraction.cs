/*
 * Plays a list of UnityEvents one after another, waiting the matching entry of Times before each,
 * and can loop. Start pads Times with 1 for missing entries and rescales them so they add up to
 * FullTime; StartInteraction(float) reruns that scaling for a new total before restarting the
 * coroutine. StartCurrent is a separate cursor that fires one event per call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class ChainOfInteraction : MonoBehaviour
    {
        public bool IsLoop = false;
        public UnityEvent[] Interactions;
        public float[] Times;
        public float FullTime = 1f;

        private Coroutine chain;
        private int CurrentIndex = 0;

        public void StartCurrent()
        {
            Interactions[CurrentIndex].Invoke();
            CurrentIndex++;
            // Wraps to the first event after the last one.
            if(CurrentIndex >= Interactions.Length)
            {
                CurrentIndex = 0;
            }

        }

        void Start()
        {
            if (Interactions.Length == 0)
                return;

            if(Times.Length < Interactions.Length)
            {
                float[] t = new float[Interactions.Length];
                Times.CopyTo(t, 0);
                for(int i = Times.Length; i < Interactions.Length; i++)
                {
                    t[i] = 1;
                }
                Times = t;
            }
            float factor = 0f;
            for (int i = 0; i < Interactions.Length; i++)
                factor += Times[i];
            // Times that are all zero are left unscaled, so every event then fires in the same
            // frame.
            if (factor < float.Epsilon)
                return;

            // Example: three events, Times [2] and FullTime 2 give [2, 1, 1], sum 4, factor 0.5,
            // and final times [1, 0.5, 0.5].
            factor = FullTime / factor;
            for (int i = 0; i < Interactions.Length; i++)
                Times[i] *= factor;
        }
        public void StartInteraction(float fullTIme)
        {
            FullTime = fullTIme;
            // Scaling times that are already scaled keeps their ratios: [1, 0.5, 0.5] with a new
            // total of 4 becomes [2, 1, 1].
            Start();
            StopInteraction();
            chain = StartCoroutine(StartChain());
        }

        public void StartInteraction()
        {
            StopInteraction();
            chain = StartCoroutine(StartChain());
        }

        public void JustRunAll()
        {
            foreach (var ev in Interactions)
                ev.Invoke();
        }

        public void StopInteraction()
        {
            if (chain == null)
                return;
            StopCoroutine(chain);
        }

        IEnumerator StartChain()
        {
            do
            {
                float passStart = Time.unscaledTime;
                for (int i = 0; i < Interactions.Length; i++)
                {

                    if (Times[i] > float.Epsilon)
                        yield return new WaitForSeconds(Times[i]); 

                    Interactions[i].Invoke();
                }
                // A looping pass that waited for nothing waits a frame, so it can't spin forever
                // inside one frame.
                if (IsLoop && Time.unscaledTime == passStart)
                    yield return null;

            } while (IsLoop);
        }
    }
}
