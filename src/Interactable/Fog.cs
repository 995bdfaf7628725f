/*
 * Covers an area with separately placed pieces that dissolve once the object runs out of states.
 * Start spawns one piece per stored local position and links each into the waypoint graph; the
 * state-change listener, added in OnStartObject, acts only on a null current state, then disables
 * interaction and fades every piece out in random order. Start uses self, so OnStartObject must
 * have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using game;

namespace Interactable
{
    public class Fog : ObjectComponent
    {
        protected InteractableObject self;

        [SerializeField]
        [HideInInspector]
        protected int TreeCount = 1;
        protected List<InteractableObject> Trees = new List<InteractableObject>();
        [SerializeField]
        [HideInInspector]
        private List<Vector3> TreePositions;
        [SerializeField]
        private InteractableObject TreePrefab;

        public override void OnStartObject()
        {
            self = GetComponentInParent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(BubbleInfoAdd);
            self.OnStateChange.AddListener(OnObjectStagesComplete);
        }
        protected void Start()
        {
            // PlacePos needs at least one neighbour.
            var target = self.PlacePos.neighbours[0];
            var verticalOffset = (target.position - self.PlacePos.position).normalized * 0.5f;
            var TreeContejner = new GameObject().transform;
            TreeContejner.name = "TreeHolder";
            TreeContejner.parent = transform;
            TreeContejner.localPosition = Vector3.zero;

            var col = gameObject.GetComponent<PolygonCollider2D>();
            foreach (var p in TreePositions)
            {
                var PosWorld = transform.TransformPoint(p);

                // Waypoints are kept flat, so z is dropped.
                PosWorld.z = 0;

                // Each piece gets a leaf off the first neighbour, half a unit from the piece along
                // the place-to-neighbour direction, then a leaf at the piece itself.
                var LeafP = CWaypoints.Instance.AddLeaf(target, PosWorld + verticalOffset);
                CWaypoints.Instance.AddLeaf(LeafP, PosWorld);
                var tree = Instantiate(TreePrefab, TreeContejner.TransformPoint(p), Quaternion.identity, TreeContejner);
                Trees.Add(tree);
                tree.OnLevelStart();
            }
        }
        protected virtual void BubbleInfoAdd(BubbleInfo Info)
        {
            // Fog shows no remaining count in its bubble.
            Info.timesLeft = 0;
        }
        internal virtual void OnObjectStagesComplete(EventInfo Info)
        {
            // Acts only once the object has no current state left, and then blocks further
            // interaction.
            if (self.CurrentState != null)
                return;
            self.GetComponent<InteractionController>().IsInteractionDisabled = true;
            StartCoroutine( ClearAllFog());
        }

        IEnumerator ClearAllFog()
        {
            // Ordering by fresh GUIDs shuffles the pieces; each starts fading 0 to 9 frames after
            // the previous, since the int Random.Range excludes 10.
            foreach (var fog in Trees.OrderBy(_ => System.Guid.NewGuid()))
            {
                StartCoroutine(ClearFog(fog));
                for (int i = Random.Range(0, 10); i > 0; i--)
                {
                    yield return null;
                }
            }
        }

        IEnumerator ClearFog(InteractableObject fog)
        {
            var startPosition = fog.transform.position;
            var endPosition = fog.transform.position + (Vector3)Random.insideUnitCircle.normalized;
            var spriteRenderer = fog.GetComponentInChildren<SpriteRenderer>();
            var startColor = spriteRenderer.color;
            var endColor = startColor;
            endColor.a = 0;
            var DURATION = 2;
            // t runs from 1 down to 0 over DURATION seconds, fading alpha to 0 and drifting one
            // unit in a random direction; the end values are set after the loop because the last
            // frame's t is above 0, and the collider is then disabled.
            for (var t = 1f; t > 0; t -= Time.deltaTime / DURATION)
            {
                spriteRenderer.color = Color.Lerp(endColor, startColor, t);
                fog.transform.position = Vector3.Lerp(endPosition, startPosition, t);
                yield return null;
            }
            spriteRenderer.color = endColor;
            fog.transform.position = endPosition;
            fog.GetComponent<Collider2D>().enabled = false;
        }
    }
}
