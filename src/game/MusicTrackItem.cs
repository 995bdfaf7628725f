/*
 * Asset pairing one audio clip with a file name string.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "MusicTrackItem", menuName = "MusicTrackItem", order = 57)]
    public class MusicTrackItem : ScriptableObject
    {
        [SerializeField] public AudioClip MusicTrack;
        [SerializeField] public string Filename;
    }
}
