/*
 * Links a water tower to the WaterNeed objects whose positions lie inside its child "Area"
 * collider. Emptying the tower slows each of them and filling speeds them back up. The tower
 * starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity;

namespace Interactable
{
    public class WaterTower : ObjectComponent
    {
        [SerializeField] private List<WaterNeed> dependentObjects = new List<WaterNeed>();
        [SerializeField] private Sprite BlockSprite = default;

        private bool isEmpty;

        public override void OnStartObject()
        {
        }

        private void Start()
        {
            // The collider is enabled only for the overlap test and is disabled again right after.
            Collider2D area = transform.Find("Area").GetComponent<Collider2D>();
            area.enabled = true;
            dependentObjects.AddRange(
                FindObjectsOfType<WaterNeed>()
                    .AsEnumerable()
                    .Where(o => area.OverlapPoint(o.transform.position))
            );
            area.enabled = false;

            EmptyTower();
        }

        public void FillTower()
        {
            // Filling speeds objects up only after an empty state, so repeated fills do not raise
            // each block count more than once.
            if (isEmpty) // Тут только если башня была пустой
                dependentObjects.ForEach(o => o.SpeedupObject());
            isEmpty = false;
        }

        public void EmptyTower()
        {
            isEmpty = true;
            dependentObjects.ForEach(o => o.SlowdownObject());
        }
    }
}
