/*
 * Puts an object into an additional state that takes over from its siblings, and later undoes it.
 * SetAdditionalStateActive finds or adds an InteractableObjectsCooperator on the parent and waits
 * one frame. It then enlarges this object's PolygonCollider2D path and has the cooperator record
 * and disable each direct sibling that has an InteractionController, skipping this object.
 * SetAdditionalStateDisabled has the cooperator restore those saved flags and then hides this
 * object, so it only acts after one of the other entry points has set the cooperator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class AdditionalStateActivator : MonoBehaviour
    {
        InteractableObjectsCooperator cooperator;
        void Start()
        {
        }
        public void SetAdditionalStateActive()
        {
            cooperator = GetCooperator(transform.parent);
            StartCoroutine(ActivateAfterFrame());
        }

        public void SetGeneratorsActive(Transform parentObject, bool flag)
        {
            cooperator = GetCooperator(parentObject);
            cooperator.SetActiveResourceGivers(flag);
        }

        /// <summary>
        /// Reuses a cooperator already on parentObject, so saved state is shared, and adds one only
        /// when none exists.
        /// </summary>
        private InteractableObjectsCooperator GetCooperator(Transform parentObject)
        {
            var c = parentObject.GetComponent<InteractableObjectsCooperator>();
            if (c != null) return c;

            c = parentObject.gameObject.AddComponent<InteractableObjectsCooperator>();
            return c;
        }

        IEnumerator ActivateAfterFrame()
        {
            yield return null;
            SetBiggestColliders();
            cooperator.SaveObjectsStates(transform);
            cooperator.DeactivateSavedObjects();
            yield return null;
        }

        void SetBiggestColliders()
        {
            List<InteractionController> interactableObjects = cooperator.GetInteractableObjects();
            var biggestCollider = GetComponent<PolygonCollider2D>();
            // Without a PolygonCollider2D on this object, no path is copied.
            if (!biggestCollider) return;
            for (int i = 0; i < interactableObjects.Count; i++)
            {
                var collider = interactableObjects[i].GetComponent<PolygonCollider2D>();
                var path = collider.GetPath(0);

                // Each point is moved by the difference of the offsets, so the copied shape is
                // expressed against this collider's offset. For example, offsets (1,0) and (0,0)
                // move every point by +1 on x.
                var neededOffset = collider.offset - biggestCollider.offset;
                for(int j = 0; j < path.Length; j++)
                {
                    path[j] = path[j] + neededOffset;
                }

                // Only vertex counts are compared. The first shifted path with more points than
                // the current one replaces it, and later paths must beat that new count. For
                // example, a 4-point path with candidates of 6 and 5 points ends up with the
                // 6-point path.
                if (biggestCollider.GetPath(0).Length < path.Length)
                {
                    biggestCollider.SetPath(0, path);
                }
                Debug.Log("AddPath ");
            }
        }

        bool ColliderHaveThisPath(Vector2[] path, PolygonCollider2D collider)
        {
            if (path.Length > collider.GetPath(0).Length) return false;
            return true;
        }

        public void SetAdditionalStateDisabled()
        {
            // The cooperator is null when neither entry point ran. In that case the object stays
            // active and nothing is restored.
            if (cooperator != null)
            {
                cooperator.ActivateSavedObjects();
                gameObject.SetActive(false);
            }
        }
    }
}
