using UnityEngine;

namespace game
{
    public class WorkerShield : MonoBehaviour
    {
        public bool shield_enabled;
        private void Start()
        {
            // Start overrides the inspector value, and any EnableShield call made before Start,
            // with false.
            shield_enabled = false;
        }

        public void EnableShield(bool enable)
        {
            shield_enabled = enable;
        }
    }
}
