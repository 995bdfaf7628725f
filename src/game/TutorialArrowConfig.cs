/*
 * Inspector settings for a tutorial arrow: the tip button, the target's name and
 * InteractableObject, a stopCount and an isHide flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	[System.Serializable]
	public struct TutorialArrowConfig
	{
		public Button tipButton;
		public string tipObjectName;
		public Interactable.InteractableObject universalObject;
		public int stopCount;
		public bool isHide;
	}
}
