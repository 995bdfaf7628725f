/*
 * Holds a railroad as an ordered list of RailPart entries filled by subclasses, and answers
 * questions about it by index. The state of each part drives the results: BLOCK stops searches,
 * SPEED_DOWN and STOP scale speed, and the three station kinds mark where trains stop.
 * GetNextAchievableStation and TrainAchievStation use matching offsets, so the index returned by
 * one leads the other back to the same station part.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Interactable
{
    public abstract class BaseRailroad : MonoBehaviour
    {
        protected List<RailPart> path = new List<RailPart>();

        public int GetPathEndIndex()
        {
            // With fewer than two parts, the result is below zero.
            return path.Count - 2;
        }

        internal void TrainAchievStation(int stationIndex, Train train)
        {
            if (path[stationIndex].State == E_RAIL_OBJECT_STATE.STATION_WATER)
            {
                path[stationIndex].GetRailObject().TrainArrived(train);
                return;
            }
            // Undoes the offsets added by GetNextAchievableStation. A STATION_SHORT found at i was
            // returned as i+1, so one step back finds it. A STATION found at i was returned as
            // i+2, so the fallthrough reads path[stationIndex - 1], which is i.
            stationIndex--;
            if (path[stationIndex].State == E_RAIL_OBJECT_STATE.STATION
                || path[stationIndex].State == E_RAIL_OBJECT_STATE.STATION_SHORT)
            {
                path[stationIndex].GetRailObject().TrainArrived(train);
                return;
            }
            path[stationIndex - 1].GetRailObject().TrainArrived(train);
        }

        protected int FindNiarestPointIndex(Vector3 position,List<RailPart> path)
        {
            var pathComparePresision = 2;
            int index = -1;
            float minDistance = float.MaxValue;
            for (int i = 0; i < path.Count; i++)
            {
                // Distance is taken in x and y only, because the cast to Vector2 drops z. The
                // squared distance must be below 2, so a part counts as near within about 1.41
                // units, and -1 means no part is.
                var distance = ((Vector2)(path[i].Center - position)).SqrMagnitude();
                if ((minDistance > distance)&&(distance < pathComparePresision))
                {
                    index = i;
                    minDistance = distance;
                }
            }
            return index;
        }


        internal bool IsAllPathClear()
        {
            // An empty path counts as clear.
            for(int i = 0; i < path.Count; i++)
            {
                if (path[i].State == E_RAIL_OBJECT_STATE.BLOCK) return false;
            }
            return true;
        }

        public ResourseType GetResourseTypes()
        {
            ResourseType types = ResourseType.Empty;
            var resourceStationCount = 0;
            foreach (var station in FindObjectsOfType<RailStation>())
            {
                if (FindNiarestPointIndex(station.transform.position,path) >= 0)
                {
                    if(station.GetResourseType() > ResourseType.Empty)
                    {
                        resourceStationCount++;
                    }
                    types |= station.GetResourseType();
                }
            }
            // Besides the ORed type flags, ORs in Count times the number of stations whose type is
            // above Empty. For example, two such stations add 2 * Count.
            types |= (ResourseType)((int)ResourseType.Count * resourceStationCount);
            return types;
        }

        public int GetNextAchievableStation(int startIndex)
        {
            // Returns -1 when the start is blocked or when a BLOCK comes before any station. The
            // scan starts after startIndex, so a station at the start itself is never returned.
            if (path[startIndex].State == E_RAIL_OBJECT_STATE.BLOCK) return -1;
            for (int i = startIndex + 1; i < path.Count; i++)
            {
                var state = path[i].State;
                if (state == E_RAIL_OBJECT_STATE.BLOCK) return -1;
                if (state == E_RAIL_OBJECT_STATE.STATION_WATER) return i;
                if (state == E_RAIL_OBJECT_STATE.STATION_SHORT) return i + 1;
                if (state == E_RAIL_OBJECT_STATE.STATION) return i + 2;
            }
            return -1;
        }

        public float GetSpeedByPoint(int index)
        {
            var val = 1f;
            // Looks at index-1 through index+1, clamped to the path. Each SPEED_DOWN multiplies by
            // 0.67 and each STOP by 0.001, so two SPEED_DOWN neighbours give 0.67 * 0.67 = 0.4489.
            for (int i = Math.Max(index - 1, 0); i < Math.Min(index + 2, path.Count); i++)
            {
                if (path[i].State == E_RAIL_OBJECT_STATE.SPEED_DOWN) val *= 0.67f;
                if (path[i].State == E_RAIL_OBJECT_STATE.STOP) val *= 0.001f;
            }
            return val;
        }

        public RailPart GetPart(int index)
        {
            // Any negative index, such as -1 from a failed search, falls back to the first part.
            if(index >= 0)
                return path[index];
            else
                return path[0];
        }
    }
}
