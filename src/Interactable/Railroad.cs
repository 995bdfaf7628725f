/*
 * Builds the main path on level start. It first collects the child rail parts in hierarchy order
 * and attaches the default rail object to each. It then gives every rail object in the scene the
 * parts around its nearest path point, then sums station resource flags. Last, it hands the path
 * to a child SubRailroad, if there is one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class Railroad : BaseRailroad
    {
        RailObject DefaultRailObject;

        public void OnLevelStart()
        {
            // The default object is attached first, so every part has one. Because AttachObject
            // keeps the closer object, scene objects replace it only near their own position.
            DefaultRailObject = GetComponentInChildren<RailObject>(); 
            Transform partsHolder = transform.Find("PartsHolder");
            // The path order follows the hierarchy order of the parts under "PartsHolder".
            path.AddRange(partsHolder.GetComponentsInChildren<RailPart>());
            for (int i = 0; i < path.Count; i++)
            {
                path[i].AttachObject(DefaultRailObject);
            }

            RailObject[] railObjects = FindObjectsOfType<RailObject>(); 
            foreach (var obj in railObjects)
            {
                var i = FindNiarestPointIndex(obj.transform.position, path);
                // A negative index means no point was found, and the object is skipped.
                if (i >= 0)
                {
                    // The object covers ConnectedRailPartConut parts roughly centred on its
                    // nearest index. For example, with index 10 and count 4, it attaches parts 9
                    // to 12. Near either end of the path it takes only the parts that exist.
                    int startIndex = i - obj.ConnectedRailPartConut / 2;
                    int endIndex = startIndex + obj.ConnectedRailPartConut;

                    for (int q = Mathf.Max(startIndex + 1, 0); q <= Mathf.Min(endIndex, path.Count - 1); q++)
                    {
                        path[q].AttachObject(obj);    
                    }
                }
            }

             
            ResourseType resourseType = ResourseType.Empty;

            RailStation[] railStations = FindObjectsOfType<RailStation>(); 
            foreach (var obj in railStations)
            {
                var i = FindNiarestPointIndex(obj.transform.position, path);
                if (i >= 0)
                {
                    resourseType |= obj.GetResourseType();
                }
            }


            // The sub-railroad may be absent. When it exists, it shares parts of this path and
            // must run after the main path is filled in.
            SubRailroad sr = GetComponentInChildren<SubRailroad>();

            sr?.OnLevelStart(path);
        }

    }
}
