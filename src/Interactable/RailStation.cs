/*
 * Is a rail object where an arriving train is held until FreeTrain is called. TrainArrived stores
 * the train and raises OnTrainArrived. If the station has a load type, a progress event of exactly
 * 0 makes the held train load or unload. Activate and Deactivate switch the state that the
 * railroad reads to decide whether the station can be reached.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class RailStation : RailObject
    {
        private Train ArrivedTrain;

        [SerializeField] private ResourseType ResourseType;
        [SerializeField] private ResourseType LoadType;

        [SerializeField] private UnityEvent OnTrainArrived = new UnityEvent();

        [SerializeField] private E_RAIL_OBJECT_STATE ActiveState = E_RAIL_OBJECT_STATE.STATION;

        public ResourseType GetResourseType()
        {
            // The two types are combined as bit flags, so a station reports both the resources it
            // has and the resources it loads.
            return ResourseType | LoadType;
        }

        public override void OnStartObject()
        {
            base.OnStartObject();
            // Only stations that have a load type listen for progress. Other stations never
            // trigger LoadUnLoad.
            if (LoadType != ResourseType.Empty)
            {
                self.OnStateProgress.AddListener(OnStateProgress);
            }

        }

        private void OnStateProgress(EventInfo info)
        {
            if (info.f == 0f)
            {
                LoadUnLoadTrain();
            }
        }

        public void Activate()
        {
            State = ActiveState;
        }

        public void Deactivate()
        {
            State = E_RAIL_OBJECT_STATE.FREE;
        }

        internal override void OnObjectStagesComplete(EventInfo info)
        {
        }

        internal override void TrainArrived(Train train)
        {
            ArrivedTrain = train;
            OnTrainArrived.Invoke();
        }

        private void LoadUnLoadTrain()
        {
            // This returns when no train is held, or when the held train object has been destroyed
            // (Unity's bool check).
            if(!ArrivedTrain)
            {
                return;
            }
            ArrivedTrain.LoadUnLoad();
        }

        public void FreeTrain()
        {
            if (!ArrivedTrain)
            {
                return;
            }
            // LeaveStation clears the train's stop flag, so the train's life cycle can go on to
            // the next station. The reference is then cleared, so a second call does nothing.
            ArrivedTrain.LeaveStation();
            ArrivedTrain = null;
        }
    }
}
