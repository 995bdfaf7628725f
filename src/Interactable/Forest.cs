/*
 * Reuses Fog's spawned pieces as trees for workers. The main image is hidden, tree colliders
 * disabled, trees sorted by distance from the place's first neighbour, and TreeCount tracks active
 * trees not yet assigned. Click assigns the nearest free active tree, RightClick takes back the
 * farthest assigned one, and ActivateAllTree restarts idle inactive trees.
 */
using game;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class Forest : Fog
    {
        readonly string ActiveStateName = "Alive";

        public override void OnStartObject()
        {
            base.OnStartObject();
            self.mainImage.GetComponent<SpriteRenderer>().enabled = false;
        }
        protected void Start()
        {
            base.Start();
            var pivot = (Vector2)self.PlacePos.neighbours[0].position;
            Trees.ForEach(t => t.GetComponentInChildren<Collider2D>().enabled = false);
            // Sorted by squared distance to the place's first neighbour, so Click walks nearest
            // first and RightClick, using LastOrDefault, finds the farthest.
            Trees = Trees.OrderBy(t=>((Vector2)t.transform.position - pivot).sqrMagnitude).ToList();
            TreeCount = GetActiveTreeCount();
        }
        int GetActiveTreeCount()
        {
            return Trees.Count(t => t.CurrentState.StateName == ActiveStateName);
        }
        protected override void BubbleInfoAdd(BubbleInfo Info)
        {
            // With no active tree left the bubble shows no worker need and the state sprite;
            // otherwise the first active tree's income and price and the remaining count.
            if (TreeCount <= 0)
            {
                Info.needWorkers = ResourceList.EmptyResourceList;
                Info.bigSprite = self.CurrentState.StateSprite;
                return;
            }
            var TargetTree = Trees.First(t => t.CurrentState.StateName == ActiveStateName);
            Info.incomRes = TargetTree.CurrentState.Incom.Resources;
            Info.needRes = TargetTree.CurrentState.Price.Resources;
            Info.timesLeft = TreeCount;
            Info.bigSprite = null;
        }

        public void Click()
        {
            var workingCount = 0;
            // Busy active trees are skipped, but a third one met before any free tree ends the
            // click; e.g. with the nearest three busy nothing is assigned.
            foreach (var tree in Trees)
            {
                if(tree.CurrentState.StateName != ActiveStateName)
                {
                    continue;
                }
                if (tree.IsWorkTarget || tree.IsWorkInProgress)
                {
                    workingCount++;
                    if(workingCount < 3)
                    {
                        continue;
                    }
                    return;
                }

                tree.HandleInteraction(); 
                // TreeCount drops only if HandleInteraction actually made the tree a work target.
                if (tree.workerController.IsWorkTarget)
                {
                    TreeCount--;
                }
                return;
            }
        }

        public void RightClick()
        {
            // Takes back the farthest active tree that is targeted but not yet working, returning
            // it to the count.
            var tree = Trees.LastOrDefault(t => t.CurrentState.StateName == ActiveStateName && t.IsWorkTarget && t.IsWorkInProgress == false);
            if (tree)
            {
                tree.GetComponent<WorkerController>().CancelInteraction();
                TreeCount++;
            }
        }

        public void ActivateAllTree()
        {
            foreach (var tree in Trees)
            {
                // Idle trees outside the Alive state get their work started directly, each adding
                // one to TreeCount.
                if (tree.CurrentState.StateName != ActiveStateName && tree.IsWorkTarget == false && tree.IsWorkInProgress == false)
                {
                    tree.workerController.StartWork();
                    TreeCount++;
                }
            }
        }
    }
}
