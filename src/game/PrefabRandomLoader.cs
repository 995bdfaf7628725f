/*
 * In Awake, picks one assigned prefab uniformly at random, instantiates it as a child at the local
 * origin, and gives the instance the configured name.
 */
using UnityEngine;

namespace game
{
    public class PrefabRandomLoader : MonoBehaviour
    {

        [SerializeField]
        private Transform[] Preafabs;
        [SerializeField]
        private string FinalName;

        void Awake()
        {
            if (Preafabs.Length == 0)
            {
                return;
            }

            var randomIndex = Random.Range(0, Preafabs.Length);
            Transform el = Instantiate(Preafabs[randomIndex], transform);
            el.name = FinalName;
            el.localPosition = Vector3.zero;

            // Turning the object off and on again re-runs OnDisable and OnEnable on it and its
            // active children, including the new instance.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }
}
