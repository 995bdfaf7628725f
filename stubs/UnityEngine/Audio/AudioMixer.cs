// Stand-in for Unity's UnityEngine.Audio namespace: imported by the game, no member of it is used.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
