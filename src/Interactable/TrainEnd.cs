/*
 * Is a train that does not run the normal life cycle. It stays put until LevelEnd sends every
 * Train under the same parent to an edge. It always goes to the path end itself.
 */
using UnityEngine;

namespace Interactable
{
    public class TrainEnd : Train
    {
        private void Start()
        {
            base.Start();
            // This stops the LiveCycle coroutine that Train.Start has just begun.
            StopAllCoroutines();
        }

        public void LevelEnd()
        {
            var trens = transform.parent.GetComponentsInChildren<Train>();
            foreach(var t in trens)
            {
                t.MoveToEdge();
            }
        }

        public override void MoveToEdge()
        {
            StopAllCoroutines();
            Railroad railroad = GetComponentInParent<Railroad>();
            var index = railroad.GetPathEndIndex();
            StartCoroutine(MoveToStation(index, railroad, true));
        }
    }
}
