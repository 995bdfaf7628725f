/*
 * Is a rail object that blocks trains (STOP) until its stages complete. It then turns FREE for
 * ReloadTime seconds and restarts its worker. The timer is reset to zero each time a train moves
 * onto any attached part, so the stop closes again only after ReloadTime seconds with no train
 * passing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class RailStopObject : RailObject
    {
        [SerializeField]
        private float ReloadTime = 20f;

        private float _time;

        public override void OnStartObject()
        {
            State = E_RAIL_OBJECT_STATE.STOP;
            base.OnStartObject();
        }

        internal override void AttachToRail(RailPart part)
        {
            base.AttachToRail(part);
            // One listener is added for each attached part. A train entering any of them restarts
            // the reload countdown.
            part.TrainMoveOn.AddListener((Train t) => { ResetTimer(); });
        }

        private void ResetTimer()
        {
            _time = 0.0f;
        }

        internal override void OnObjectStagesComplete(EventInfo info)
        {
            State = E_RAIL_OBJECT_STATE.FREE;
            StartCoroutine(ReloadState());
        }

        IEnumerator ReloadState()
        {
            ResetTimer();
            // Time is counted one frame at a time. With the default of 20, the stop reopens after
            // 20 seconds with no train moving on.
            while(_time < ReloadTime)
            {
                _time += Time.deltaTime;

                yield return null;
            }
            self.GetComponent<WorkerController>().StartWork();
            State = E_RAIL_OBJECT_STATE.STOP;
        }
    }
}
