/*
 * Offers methods that animation events or UnityEvents can call: playing AudioClips by index,
 * firing Animator triggers, turning toward an angle, and signalling the end of an animation.
 */
using System.Collections;
using UnityEngine;

using game;

public class AnimationHelper : MonoBehaviour {
    
    public AudioClip[] AudioClips;
	private bool isFirftAnimationEnd = true;

	/// <summary>
	/// An AudioSource is added whenever clips exist, because every play method looks one up with
	/// GetComponent.
	/// </summary>
	private void Awake()
	{
		if (AudioClips.Length != 0)
		{
			if (GetComponent<AudioSource>() == null)
				gameObject.AddComponent<AudioSource>();
		}
	}
	/// <summary>
	/// The first call is ignored; from the second call on, it marks the ToolsActivator ready and
	/// fires FinishAnimation.
	/// </summary>
	void AnimationEnd()
	{
		if (isFirftAnimationEnd)
		{
			isFirftAnimationEnd = false;
			return;
		}
		GetComponent<ToolsActivator>().SetReady();
        GetComponent<Animator>().SetTrigger("FinishAnimation");
	}

    void RotationTo(float angle)
    {
		// The target lies one unit from the parent opposite the given angle; for example, 0
		// degrees points toward -x.
		float angl = angle * Mathf.Deg2Rad;
        Vector3 pos = new Vector3(Mathf.Cos(angl), Mathf.Sin(angl), 0);

        GetComponentInParent<People>().NextDirection(transform.parent.position - pos, false);
    }

	public void PlayOneShot(int index)
	{
		GetComponent<AudioSource>().PlayOneShot(AudioClips[index]);
	}
	/// <summary>
	/// An index at or past the end of AudioClips is ignored.
	/// </summary>
	public void StartSound(int index)
	{
		if (index >= AudioClips.Length)
			return;

		SoundManager.StartSound(this, GetComponent<AudioSource>(), AudioClips[index], 0f);
	}

	/// <summary>
	/// Overload that uses the default delay of 0.1 s.
	/// </summary>
	public void StartSoundWithDalay(int index){
		StartCoroutine(DelayStartSound(index, 0.1f));
	}

	public void StartSoundWithDalay(int index, float delay){
		StartCoroutine(DelayStartSound(index, delay));
	}

	private IEnumerator DelayStartSound(int index, float delay){

		yield return new WaitForSeconds(delay);

		// The index is checked after the wait has finished.
		if (index >= AudioClips.Length)
			yield break;

		SoundManager.StartSound(this, GetComponent<AudioSource>(), AudioClips[index], 0f);
	} 

	public void ActivateTrigger(string trigger){
		GetComponent<Animator>().SetTrigger(trigger);
	}

	public void StartAmbientSound(){
		SoundManager.StartAmbient(AudioClips[0]);
	}
}
