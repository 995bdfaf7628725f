/*
 * Spawns enemies against randomly chosen buildings on a timer. OnStartObject adds a road leaf next
 * to the generator as the enemies' home point. WorkingRoutine then loops: it waits, picks a
 * target, and spawns only when GetRoadDangerousPoint finds nothing on the way, otherwise checking
 * again after a shorter delay. A spawned enemy is set up over one frame and handed off through
 * SendEnemy, which clears currentEnemy and raises onBanditGenerated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using game;

namespace Interactable
{
    public class EnemyGenerator : MonoBehaviour, IObjectComponent
    {
        [SerializeField] List<InteractableObject> affectedBuildings;
        [SerializeField] Enemy enemyPrefab;
        [SerializeField] Transform generatePosition;

        [SerializeField] float timeBetweenEnemies = 20;
        float recheckTime = 5f;

        InteractionController interactionConntroller;
        InteractableObject self;
        Enemy currentEnemy;
        Point enemyPosition;
        InteractableObject currentTarget;

        public UnityEngine.Events.UnityEvent onBanditGenerated;

        void Start()
        {
            OnStartObject();
            StartCoroutine(WorkingRoutine());
        }

        public void OnStartObject()
        {
            interactionConntroller = GetComponent<InteractionController>();
            self = GetComponent<InteractableObject>();
            var nearestRoadPos = CWaypoints.Instance.GetNearPoint(transform.position).position;
            enemyPosition = CWaypoints.Instance.AddLeaf(self.PlacePos.neighbours[0], nearestRoadPos);
            // Drops unset entries so the random pick never lands on null.
            affectedBuildings.RemoveAll(item => item == null);
        }

        public void CreateEnemy()
        {
            StartCoroutine(CreateEnemyCorutine());
        }

        IEnumerator CreateEnemyCorutine()
        {
            currentEnemy = Instantiate(enemyPrefab, generatePosition.position, enemyPrefab.transform.rotation);
            // OnStartObject hides the new enemy; ActivateEnemy inside SendEnemy shows it again.
            currentEnemy.OnStartObject();
            yield return null;
            currentEnemy.homePoint = enemyPosition;
            currentEnemy.SetVisible(true);
            SendEnemy();
        }

        IEnumerator WorkingRoutine()
        {
            var currentLatency = timeBetweenEnemies;
            yield return null;
            while (affectedBuildings.Count > 0)
            {
                yield return new WaitForSeconds(currentLatency);
                // Random.Range with ints excludes the upper bound, so any index up to Count - 1
                // can be picked.
                currentTarget = affectedBuildings[Random.Range(0, affectedBuildings.Count)];
                var roadPoint = CWaypoints.Instance.GetRoadDangerousPoint(enemyPosition, currentTarget.PlacePos);
                if(roadPoint is null)
                {
                    CreateEnemy();
                    currentLatency = timeBetweenEnemies;
                }
                else
                {
                    // With timeBetweenEnemies at 20 and recheckTime at 5, a blocked road is
                    // retried every 5 s, and a spawn waits 20 s before the next pick.
                    currentLatency = recheckTime;
                }
            }
        }

        public void SendEnemy()
        {
            currentEnemy.ActivateEnemy();
            // ActivateEnemy runs before target is set, so its first patrol move is issued before
            // MoveToCurrentTarget sends the enemy toward the target.
            currentEnemy.target = currentTarget;
            currentEnemy.MoveToCurrentTarget();
            currentEnemy = null;
            onBanditGenerated.Invoke();
        }
    }
}
