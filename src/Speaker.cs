/*
 * A Speaker asset that wraps a Spine SkeletonMecanim. Two speakers, or a speaker and a mecanim,
 * are compared by the skeleton data asset they share.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Speaker", menuName = "Speaker")]
public class Speaker : ScriptableObject
{
	public Spine.Unity.SkeletonMecanim skeleton;
	public GameObject GetPrefab() { return skeleton.gameObject; }
	/// <summary>
	/// Logs and returns the asset's name.
	/// </summary>
	public string GetTrigger()
	{
		Debug.Log(name);
		return name;
	}
	
	public bool CompareWith(Speaker otherSpeaker)
	{
		return CompareWith(otherSpeaker.skeleton);
	}
	public bool CompareWith(Spine.Unity.SkeletonMecanim otherMecanim)
	{
		// A reference comparison: different mecanims that use the same skeleton data count as the
		// same speaker.
		return skeleton.skeletonDataAsset == otherMecanim.skeletonDataAsset;
	}
}
