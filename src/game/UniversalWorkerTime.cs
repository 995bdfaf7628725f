/*
 * A single shared IUniversalWorker of type E_TIME. It has no position, since GetPosition throws,
 * and it ignores work-animation and stop-working calls.
 */
using game;
using System;
using UnityEngine;

namespace game
{
public class UniversalWorkerTime : IUniversalWorker
{
    public static UniversalWorkerTime instance = new UniversalWorkerTime();
    /// <summary>
    /// The private constructor leaves instance as the only object.
    /// </summary>
    private UniversalWorkerTime()
    {

    }
    public E_PEOPLE_TYPE worker_type => E_PEOPLE_TYPE.E_TIME;

    public Vector3 GetPosition()
    {
        throw new NotSupportedException();
    }

    public void SetWorkAnimation(string animationName, float animationTime)
    {
    }

    public void StopWorking(Interactable.WorkerController obj, int index = 0)
    {
    }
}
}
