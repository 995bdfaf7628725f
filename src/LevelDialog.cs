/*
 * An asset that lists a dialogue's speakers by line index, its text key, and which side speaks
 * first.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Level_", menuName = "LevelDialog")]
public class LevelDialog : ScriptableObject
{
	public List<Speaker> dialogSpeakers;
	public string dialogKey;
	
	public bool CompareSpeakers(int index, Spine.Unity.SkeletonMecanim speaker)
	{
		// Speakers count as equal when their skeleton data assets match.
		return dialogSpeakers[index].CompareWith(speaker);
	}

	public bool dialogLeftFirst = true;
}
