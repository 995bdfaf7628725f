/*
 * Asset holding the audio clips for the main menu, a list of setting sounds, button click and
 * hover, an object starting work, and food finishing cooking.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using Interactable;

namespace game
{
    [CreateAssetMenu(fileName = "SoundManagerConfig", menuName = "SoundManager Config", order = 53)]
    public class SoundManagerConfig : ScriptableObject
    {
        public AudioClip MainMenu;
        public List<AudioClip> SettingSounds;

        public AudioClip ButtonClickClip;
        public AudioClip ButtonPointerEnter;
        public AudioClip StartWorkingObject;
        public AudioClip EndCookingFood;

    }
}
