/*
 * Collects every level object named "tree" at start. On request, it starts work on each one that
 * is not in its active state and is neither targeted nor already being worked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class TreeRegenerator : ObjectComponent
    {
        [SerializeField] private readonly string ActiveStateName = "Alive";

        public bool needInterfaceTimer = true;
        InteractableObject self;
        private game.CImageHolder Holder;
        private List<InteractableObject> Trees;


        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            Trees = new List<InteractableObject>(
                game.CLevelController.Instance.LevelObjectsList
                    .Where(o => o.Name == "tree")
            );
        }

        public void ActivateAllTree()
        {
            foreach (var o in Trees)
            {
                // Trees that are alive, queued as a work target or mid-work are skipped, so
                // repeated calls do not restart work.
                if (o.CurrentState.StateName != ActiveStateName && !o.IsWorkTarget && !o.IsWorkInProgress)
                {
                    o.workerController.StartWork();
                }
            }
        }
    }
}
