/*
 * Contract for a worker: its type, a work animation played for a given time, stopping work for a
 * WorkerController, and its position.
 */
using UnityEngine;

namespace game
{
    public interface IUniversalWorker
    {
        E_PEOPLE_TYPE worker_type { get; }

		void SetWorkAnimation(string animationName, float animationTime);
		void StopWorking(Interactable.WorkerController obj, int index=0);
		Vector3 GetPosition();

    }
}
