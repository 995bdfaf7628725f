/*
 * On Start, instantiates the assigned prefab as a child at the local origin. Nothing happens if no
 * prefab is assigned.
 */
using UnityEngine;

namespace game
{
    public class PrefabLoader : MonoBehaviour
    {

        [SerializeField]
        private Transform Preafab;

        // Start is called before the first frame update
        void Start()
        {
            if (Preafab == null)
            {
                return;
            }
            Transform el = Instantiate(Preafab, transform);
            el.localPosition = Vector3.zero;
        }
    }

}
