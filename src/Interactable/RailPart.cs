/*
 * Is one segment of track between two points. It holds its entry and exit directions, a travel
 * length and the centre of its image. SetState(ResourceList) chooses the sprites, the bushes and
 * the particle colour. Only the closest RailObject is kept attached. Trains report arriving on the
 * part through MoveOn, which raises TrainMoveOn for listeners such as stops and sub-railroads.
 */
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class RailPart: MonoBehaviour
    {
        [SerializeField] private RailroadBuilder.Direction startDirection; 
        [SerializeField] private RailroadBuilder.Direction endDirection; 
        private float length;

        /// <summary>
        /// A positive d (moving forward) gives the exit direction. Zero or a negative d gives the
        /// entry direction.
        /// </summary>
        public RailroadBuilder.Direction GetDirection(int d)
        {
            if (d > 0)
            {
                return endDirection;
            }
            else
            {
                return startDirection;
            }
        }

        GameObject Bushes;
        CImageHolder Rail;
        CImageHolder  Sleepers;
        GameObject Caps;

        RailObject RailObject;

        ParticleSystem BuildParticle;


        /// <summary>
        /// Other classes write this state directly: switches, trains and sub-railroads. It also
        /// decides which base sprite SetState(ResourceList) chooses.
        /// </summary>
        public E_RAIL_OBJECT_STATE State;

        /// <summary>
        /// The centre is copied from the "image" child in Awake. It is used for attachment
        /// distances, for equality, and for the z of wagon end points.
        /// </summary>
        public Vector3 Center;

        public void SetState(ResourceList res)
        {
            if (res == null)
            {
                return;
            }

            // An empty list sets the base look, but the checks below still run after it.
            if (res == ResourceList.EmptyResourceList)
            {
                Bushes.SetActive(false);
                SetBaseState(EImageHolderStates.OK);
                Caps.SetActive(false);
            }


            bool isWood = res.ContainsKey(ResourceList.BaseResources[1]);
            bool isIron = res.ContainsKey(ResourceList.BaseResources[2]);
            bool isGold = res.ContainsKey(ResourceList.BaseResources[3]);
            Bushes.SetActive(isGold);
            // A blocked part shows empty sprites, and any other state shows the OK sprites. The
            // wood and iron flags then move each holder on by one sprite.
            SetBaseState(this.State == E_RAIL_OBJECT_STATE.BLOCK ? EImageHolderStates.EMPTY : EImageHolderStates.OK);
            if (isWood)
            {
                Rail.NextSprite();
            }
            if (isIron)
            {
                Sleepers.NextSprite();
            }

            var main = BuildParticle.main;
            // The particle colour is picked from the three serialized gradients by the two
            // resource flags.
            main.startColor = isWood ? (isIron ? ParticleWoodIronColor : ParticleIronColor) : ParticleWoodColor;
        }

        public void SetOkState()
        {
            SetBaseState(EImageHolderStates.OK);
        }

        public void SetEmptyState()
        {
            SetBaseState(EImageHolderStates.EMPTY);
        }
        /// <summary>
        /// The values are the sprite indices passed to CImageHolder.SetSpriteBy. They must match
        /// the sprite order in both the Rail holder and the Sleepers holder.
        /// </summary>
        private enum EImageHolderStates
        {
            OK = 0,
            DAMAGED = 1,
            UNASSEMBLED = 2,
            EMPTY = 3
        }

        private void SetBaseState(EImageHolderStates baseState)
        {
            Rail.SetSpriteBy((int)baseState);
            Sleepers.SetSpriteBy((int)baseState);
        }

        public RailObject GetRailObject()
        {
            return RailObject;
        }

        [SerializeField]
        private ParticleSystem.MinMaxGradient ParticleWoodColor;
        [SerializeField]
        private ParticleSystem.MinMaxGradient ParticleIronColor;
        [SerializeField]
        private ParticleSystem.MinMaxGradient ParticleWoodIronColor;
        public UnityEventTrain TrainMoveOn = new UnityEventTrain();

        private void OnDrawGizmos()
        {
            DrawDirectionLineGizmos();
        }

        private void DrawDirectionLineGizmos()
        {
            Gizmos.color = Color.green;

            var startPos = transform.position;
            var endPos = transform.Find("next").position;

            Gizmos.DrawLine(startPos, endPos);
        }

        /// <summary>
        /// If an object is already attached, the new one replaces it only when it is at least as
        /// close to Center. A farther one is ignored. When a replacement happens, the old object is
        /// detached first, then the new one is attached.
        /// </summary>
        internal void AttachObject(RailObject _railObject)
        {
            if (RailObject != null)
            {
                if (DistanceIsBiger(_railObject, RailObject))
                {
                    return;
                }

                RailObject.DetachToRail(this);
            }
            RailObject = _railObject;

            RailObject.AttachToRail(this);
        }

        private bool DistanceIsBiger(RailObject a, RailObject b)
        {
            // Casting to Vector2 drops z, so only the x/y distance is compared. Squared lengths
            // keep the same order as real distances.
            float aDist = ((Vector2)(a.transform.position - Center)).sqrMagnitude;
            float bDist = ((Vector2)(b.transform.position - Center)).sqrMagnitude;

            return aDist > bDist;
        }

        public void SetState(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        internal float GetLength()
        {
            return length;
        }

        void Awake()
        {
            // Curved parts, whose two directions differ, get a fixed length. Straight parts
            // measure the distance to the "next" child, with z rebuilt from y by the plane angle
            // so that the slope is counted.
            if (startDirection != endDirection)
            {
                length = 1.2990487f;
            }
            else
            {
                Vector3 d = transform.Find("next").position - transform.position;
                d.z = d.y * CommonIncludes.PlaneAngle;
                length = d.magnitude;
            }
            var images = transform.Find("image");
            Bushes = images.Find("Bushes").gameObject;
            Rail = images.Find("Rail").GetComponent<CImageHolder>();
            Sleepers = images.Find("Sleepers").GetComponent<CImageHolder>();
            Caps = images.Find("Caps").gameObject;
            BuildParticle = images.Find("rail_particles/wreckage_particle").GetComponent<ParticleSystem>();
            // The empty look is applied only after every child reference has been found, because
            // SetState uses all of them.
            SetState(ResourceList.EmptyResourceList);
            Center.x = images.position.x;
            Center.y = images.position.y;
            Center.z = images.position.z;
        }

        /// <summary>
        /// Two parts are equal when their directions match and their centres are less than 0.1
        /// units apart (squared distance below 0.01). SubRailroad uses this to find the track it
        /// shares with the main path.
        /// </summary>
        public static bool operator ==(RailPart a, RailPart b)
        {
            if (a.endDirection == b.endDirection && a.startDirection == b.startDirection)
            {
                return (a.Center - b.Center).sqrMagnitude < 0.01f;
            }
            return false;
        }

        public static bool operator !=(RailPart a, RailPart b) => !(a == b);

        public void MoveOn(Train train)
        {
            TrainMoveOn.Invoke(train);
        }
    }
}
