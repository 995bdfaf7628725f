/*
 * Plays a sound and a particle effect when the object finishes its stages. An AudioSource is added
 * at start; the effect prefab is instantiated as a child 10 units back on z. The listener is
 * registered only when a prefab is set, so without one no sound plays either.
 */
using UnityEngine;

namespace Interactable
{
    public class FXActivator : ObjectComponent
    {
        [SerializeField]
        private ParticleSystem OnStagesCompleteFX;
        [SerializeField]
        private AudioClip OnStagesCompleteClip;

        private AudioSource audioSorce;
        private InteractableObject self;

        public override void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            audioSorce = gameObject.AddComponent<AudioSource>();
            if (OnStagesCompleteFX)
            {
                OnStagesCompleteFX = Instantiate(OnStagesCompleteFX, transform.position + Vector3.back * 10, Quaternion.identity, transform);
                self.OnObjectStagesComplete.AddListener(OnObjectStagesComplete);
            }
        }

        private void OnObjectStagesComplete(EventInfo info)
        {
            game.SoundManager.StartSound(this, audioSorce, OnStagesCompleteClip);
            OnStagesCompleteFX.Play();
        }
    }
}
