/*
 * When the object starts, plays a named Animator state, and adds an AudioSource if clips are
 * assigned and none exists. ActivateTrigger forwards trigger names to the Animator.
 */
using System.Linq.Expressions;
using UnityEngine;

public class DefaultAnumationSetter : MonoBehaviour
{
    public string DefaultAnimation = "search";
    public AudioClip[] AudioClips;

    private void Awake()
    {
        // Runs in Awake, so the AudioSource exists before any Start.
        if (AudioClips.Length != 0 && GetComponent<AudioSource>() == null)
            gameObject.AddComponent<AudioSource>();
    }

    // Use this for initialization
    private void Start()
    {
        GetComponent<Animator>().Play(DefaultAnimation);
    }
    
    /// <summary>
    /// Both methods have empty bodies, so calling them has no effect.
    /// </summary>
    private void AnimationEnd()
    {
    }

    public void StartSound(int index)
    {  
    }

    public void ActivateTrigger(string trigger)
    {
        GetComponent<Animator>().SetTrigger(trigger);
    }
}
