using UnityEngine;
using System.Collections.Generic;

namespace Interactable
{
    /// <summary>
    /// Removes the last ConsumeCount arrived workers from the game before the normal reset,
    /// once their work is in progress; a job cancelled before that releases them.
    /// </summary>
    public class ConsumeWorkerController : WorkerController
    {
        public int ConsumeCount = 1;
        public void SetConsumeCount(int value)
        {
            ConsumeCount = value;
        }
        
        protected override void ResetArrivedWorkers()
        {
            if (IsWorkInProgress) ConsumeWorkers(ConsumeCount);
            base.ResetArrivedWorkers();
        }
        
        private void ConsumeWorkers(int consumeCount)
        {
            List<RequiredWorker> requiredWorkers = self.CurrentState.RequiredWorkers;
            // Takes the last ConsumeCount slots of arrived workers, e.g. 3 arrived and 1 consumed
            // clears index 2 only.
            for (int i = ArrivedWorkersCount - ConsumeCount; i < ArrivedWorkersCount; i++)
            {
                var requiredWorker = requiredWorkers[i];
                game.CUnitController.Instance.RemoveWorker((game.CWorker) requiredWorker.Worker);
                requiredWorker.Worker = null;
                // Writes the slot back because the entry may be a value type.
                requiredWorkers[i] = requiredWorker;
            }
            ArrivedWorkersCount -= ConsumeCount;
        }
    }
}
