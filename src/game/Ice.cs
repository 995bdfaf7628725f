/*
 * Ice that, when clicked, spawns break particles at its position, plays a break sound at the main
 * camera, and destroys itself.
 */
using UnityEngine;

namespace game
{
public class Ice : MonoBehaviour
{
    [SerializeField]
    private GameObject IceParticles;
    [SerializeField]
    private AudioClip IceBreakSound;

    private void OnMouseDown()
    {
        CreateIceParticles();
        PlayIceBreakSound();
        Destroy(gameObject);
        
    }

    private void PlayIceBreakSound()
    {
        AudioSource.PlayClipAtPoint(IceBreakSound, Camera.main.transform.position);
    }

    private void CreateIceParticles()
    {
        var IceParticlesInstance = Instantiate(IceParticles);
        IceParticlesInstance.transform.position = transform.position;
    }
}
}
