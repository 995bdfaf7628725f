/*
 * Moves one car along a BaseRailroad and drives the car behind it (PreviousWagon). Each car
 * follows its own Move enumerator, which WagonUpdate advances by hand with a given speed and
 * deltaTime. Straight parts are lerped. Curved parts sample an animation clip on a helper object
 * to get the offset and the rotation, mirrored to fit the turn. A car starts driving the car
 * behind only after it has moved more than half of their combined lengths, which keeps the
 * spacing.
 */
using game;
using System.Collections;
using UnityEngine;

namespace Interactable
{
    public class Wagon : MonoBehaviour
    {
        [SerializeField] private Wagon PreviousWagon;
        [SerializeField] private float Lengh = 1f;
        private float speed;
        private float deltaTime;
        /// <summary>
        /// The path point that the car last passed. Move changes it by inc each time a part is
        /// finished.
        /// </summary>
        protected int currentIndex;

        [SerializeField]
        private AnimationClip UpRightRotation;
        [SerializeField]
        private AnimationClip UpToRightUpRotation;
        [SerializeField]
        private AnimationClip UpRightToRightRotation;

        [SerializeField]
        private float DstFromStart;

        /// <summary>
        /// Helper object that the curve clips are sampled on. Its local position and rotation are
        /// read back right after sampling.
        /// </summary>
        GameObject go;

        protected IEnumerator SelfMove;

        private void Awake()
        {
            if(GetComponent<WagonAnimator>() == null)
            {
                gameObject.AddComponent<WagonAnimator>();
            }
        }

        protected void Start()
        {
            if (PreviousWagon)
            {
                GetComponent<WagonAnimator>().SetNextWagon(PreviousWagon.GetComponent<WagonAnimator>());
            }
            go = new GameObject("trainGo");
            // The length is scaled once by the world x-scale, so it is in the same units as path
            // distances.
            Lengh *= transform.lossyScale.x;
        }

        protected void TeleportTo(int roadIndex)
        {
            currentIndex = roadIndex;
            PreviousWagon?.TeleportTo(roadIndex);
        }

        protected void WagonStartMove(int inc, BaseRailroad railroad, int startIndex)
        {
            // A new enumerator is created, with the travel distance reset, when a start index is
            // given or when none exists yet. With a negative index and an existing enumerator, the
            // old enumerator is kept and moving resumes where it stopped.
            if (startIndex >= 0 || SelfMove == null)
            {
                DstFromStart = 0;
                SelfMove = Move(inc, railroad, startIndex);
            }
            PreviousWagon?.WagonStartMove(inc, railroad, startIndex);
        }

        protected bool WagonUpdate(float speed, float _deltaTime)
        {
            this.speed = speed;
            deltaTime = _deltaTime;
            // Move reads the speed and deltaTime stored just above on this step.
            SelfMove.MoveNext();

            if(!PreviousWagon)
            {
                return true;
            }
            // The car behind is advanced only after this car has gone more than half their summed
            // lengths. For example, two cars of length 1 need more than 1 unit. The call returns
            // true only when the step reached the last car.
            return DstFromStart > (Lengh + PreviousWagon.Lengh) / 2 ? PreviousWagon.WagonUpdate(speed, _deltaTime): false;
        }

        IEnumerator Move(int inc, BaseRailroad railroad, int startIndex)
        {
            if (inc == 0)
            {
                yield break;
            }

            if (startIndex >= 0)
            {
                transform.position = railroad.GetPart(startIndex).transform.position;
                currentIndex = startIndex;
            }

            Vector3 startPosition = transform.position;
            // The part being crossed is the one at currentIndex when moving forward, or the one
            // before it when moving back, so it is always the part between the current point and
            // the next one.
            RailPart currentPart = railroad.GetPart(currentIndex + (inc < 0 ? -1 : 0));
            Vector3 endPosition = railroad.GetPart(currentIndex + inc).transform.position;
            endPosition.z = railroad.GetPart(currentIndex + inc).Center.z;
            float distance = currentPart.GetLength();
            float travel = 0;
            LerpConfig config = GetLerpConfig(currentPart, endPosition - startPosition, inc);

            while (true)
            {
                transform.position = GetLerp(config, startPosition, endPosition, travel / distance);
                transform.GetChild(0).localRotation = GetRotation(config, currentPart.GetDirection(inc), inc);
                travel += deltaTime * speed;
                DstFromStart += deltaTime * speed;
                // Any distance left past the end of the part carries into the next part, so speed
                // is kept the same across the join.
                if (travel >= distance)
                {
                    travel -= distance;
                    currentIndex += inc;
                    OnNewRoadPart(railroad);
                    startPosition = endPosition;
                    currentPart = railroad.GetPart(currentIndex + (inc < 0 ? -1 : 0));
                    endPosition = railroad.GetPart(currentIndex + inc).transform.position;
                    endPosition.z = railroad.GetPart(currentIndex + inc).Center.z;
                    distance = currentPart.GetLength();
                    config = GetLerpConfig(currentPart, endPosition - startPosition, inc);
                }
                yield return null;
            }
        }

        protected virtual void OnNewRoadPart(BaseRailroad railroad)
        {
        }

        Vector3 GetLerp(LerpConfig config, Vector3 startPosition, Vector3 endPosition, float v)
        {
            if(config.clip == null)
            {
                var result = Vector3.Lerp(startPosition, endPosition, v);
                // Depth is rebuilt from the height through the plane angle, plus the z of the end
                // point.
                result.z = result.y * CommonIncludes.PlaneAngle + endPosition.z;
                return result;
            }

            Vector3 pos = new Vector3();

            // A reversed curve plays its clip backward and is placed relative to the end point
            // instead of the start.
            if (config.t < 0)
            {
                v = 1f - v;
            }
            config.clip.SampleAnimation(go, v);
            pos = go.transform.localPosition * transform.lossyScale.x;
            // The sampled offset is mirrored per axis by the sign factors from GetLerpConfig, and
            // z is dropped here to be rebuilt below.
            pos.Scale(new Vector3(config.x, config.y, 0));

            if (config.t < 0)
            {
                pos += endPosition;
            }
            else
            {
                pos += startPosition;
            }
            pos.z = pos.y * CommonIncludes.PlaneAngle + endPosition.z;
            return pos;
        }

        LerpConfig GetLerpConfig(RailPart part, Vector3 delta, int inc)
        {
            LerpConfig cnfg = new LerpConfig();
            // A straight part returns the default config with a null clip, which makes both
            // GetLerp and GetRotation use the straight-line case.
            if (part.GetDirection(1) == part.GetDirection(-1))
            {
                return cnfg;
            }
            
            // A move that is more vertical than horizontal uses the up-to-up-right clip. Any other
            // move uses the up-right-to-right clip.
            if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
            {
                cnfg.clip = UpToRightUpRotation;
            } 
            else
            {
                cnfg.clip = UpRightToRightRotation;
            }

            
            // The curve is reversed when the exit in the direction of travel is vertical, or when
            // the entry is horizontal.
            if (RailroadBuilder.IsVertical(part.GetDirection(inc)) || RailroadBuilder.IsHorizontal(part.GetDirection(-inc)))
            {
                cnfg.t = -1f;
            }
            else
            {
                cnfg.t = 1f;
            }
            cnfg.x = Mathf.Sign(delta.x) * cnfg.t;
            cnfg.y = Mathf.Sign(delta.y) * cnfg.t;

            return cnfg;
        }

        Quaternion GetRotation(LerpConfig config, RailroadBuilder.Direction nextDirection, int inc)
        {
            if(config.clip == null)
            {
                // A straight part faces its direction's angle, offset by -90 degrees going forward
                // and +90 going back. For example, E_UP (90) gives 0 forward and 180 back.
                return Quaternion.Euler(0f, RailroadBuilder.GetAngle(nextDirection) - 90 * inc, 0);
            }

            // The sampled yaw goes through the same mirroring as the position: a negative y
            // reflects it about 90 degrees, a negative x negates it, and a reversed curve turns it
            // by 180 degrees.
            float ang = go.transform.localRotation.eulerAngles.y;
            if (config.y < 0)
            {
                ang = 180.0f - ang;
            }
            if (config.x < 0)
            {
                ang = -ang;
            }
            if (config.t < 0)
            {
                ang = 180.0f + ang;
            }
            return Quaternion.Euler(0.0f, ang, 0.0f);
        }

        /// <summary>
        /// Holds the curve settings for one part. x and y are the signs of the move, already
        /// multiplied by t, and t is -1 for a reversed curve or +1 otherwise. A null clip means a
        /// straight part.
        /// </summary>
        struct LerpConfig
        {
            public float x;
            public float y;
            public float t;
            public AnimationClip clip;
        }


    }
}
