/*
 * Builds a branch path that starts along the main path. Where its parts match the main path, it
 * destroys its own copies and uses the main parts instead. At the first part that differs, it
 * hands the two parts to the scene's RailroadSwitch and stops. Rail objects are then attached to
 * the branch the same way as on the main path. A train moving onto either fork part frees the
 * branch's first part.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class SubRailroad : BaseRailroad
    {
        RailObject DefaultRailObject;

        public void OnLevelStart(List<RailPart> mainPath)
        {
            DefaultRailObject = GetComponentInChildren<RailObject>();
            Transform partsHolder = transform.Find("PartsHolder");
            path.AddRange(partsHolder.GetComponentsInChildren<RailPart>());

            for (int i = 0; i < path.Count; i++)
            {
                path[i].AttachObject(DefaultRailObject);
            }



            RailroadSwitch railRoadSwitch = FindObjectOfType<RailroadSwitch>();

            for (int i = 0; i < path.Count; i++)
            {
                // The comparison uses RailPart's == operator, which matches on directions and
                // closeness of centres. mainPath must have at least as many parts as this path up
                // to the fork.
                if(path[i] != mainPath[i])
                {
                    railRoadSwitch.AttachToRail(path[i], mainPath[i]);
                    // Either branch being entered resets path[0], which the train sets to BLOCK at
                    // the start of each run.
                    mainPath[i].TrainMoveOn.AddListener((Train t) => 
                    {
                        ResetBlockRailPart();
                    });
                    path[i].TrainMoveOn.AddListener((Train t) =>
                    {
                        ResetBlockRailPart();
                    });
                    break;
                }
                // A duplicate shared part is destroyed and replaced by the main one, so both paths
                // refer to the same object for the shared stretch.
                Destroy(path[i].gameObject);
                path[i] = mainPath[i];
                 
            }


            RailObject[] railObjects = FindObjectsOfType<RailObject>();
            foreach (var obj in railObjects)
            {
                var i = FindNiarestPointIndex(obj.transform.position, path);
                if (i >= 0)
                {
                    // Same attachment window as in Railroad, but on this branch's path.
                    int startIndex = i - obj.ConnectedRailPartConut / 2;
                    int endIndex = startIndex + obj.ConnectedRailPartConut;

                    for (int q = Mathf.Max(startIndex + 1, 0); q <= Mathf.Min(endIndex, path.Count - 1); q++)
                    {
                        path[q].AttachObject(obj);
                    }
                }
            }
        }

        private void ResetBlockRailPart()
        {
            path[0].State = E_RAIL_OBJECT_STATE.FREE;
        }
    }
}
