// Stand-in for Unity's ParticleSystem: it records whether it plays and its start colour, and emits nothing.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Only sets a flag; isPlaying stays true until Stop, whereas Unity clears it once a
        /// non-looping system finishes.
        /// </summary>
        public void Play() => playing = true;

        public void Stop() => playing = false;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public MinMaxGradient startColor
            {
                get => system.m_StartColor;
                set => system.m_StartColor = value;
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_Color;

            public MinMaxGradient(Color color) => m_Color = color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
