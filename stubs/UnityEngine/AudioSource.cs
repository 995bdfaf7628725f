// Stand-in for Unity's AudioClip and AudioSource: blank clips with a length, played on a clock of unscaled time.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [NonSerialized] float lengthValue;

        AudioClip() { }

        /// <summary>Length in seconds: lengthSamples / frequency. The clip holds no samples.</summary>
        public float length => lengthValue;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, lengthValue = (float)lengthSamples / frequency };

        public bool UnloadAudioData() => true;
    }

    /// <summary>
    /// Playing from Play until the clip's length of unscaled time has passed (for ever with loop), or while a one-shot
    /// lasts; paused time does not count. Turning the source or its object off stops it; turning it on plays the clip
    /// when playOnAwake is set.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] bool playing, paused, live;
        [NonSerialized] float clipEnd, oneShotEnd, pausedAt;

        /// <summary>Added at run time the source wakes at once, while its clip is still unset.</summary>
        AudioSource() => live = Lifecycle.buildDepth == 0;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.AfterCoroutines += Tick;

        static void Tick()
        {
            foreach (var go in Lifecycle.LiveObjects())
            {
                foreach (var source in go.components.OfType<AudioSource>().ToArray())
                    source.Watch();
            }
        }

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        public bool isPlaying
        {
            get
            {
                Watch();
                float now = Time.unscaledTime;
                return live && !paused && (playing && (m_Loop || now < clipEnd) || now < oneShotEnd);
            }
        }

        public void Play()
        {
            Watch();
            if (!live)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            paused = false;
            playing = m_audioClip != null;
            if (playing)
                clipEnd = Time.unscaledTime + m_audioClip.length;
        }

        public void Stop()
        {
            Watch();
            playing = paused = false;
            oneShotEnd = 0f;
        }

        public void Pause()
        {
            Watch();
            if (paused)
                return;
            paused = true;
            pausedAt = Time.unscaledTime;
        }

        public void UnPause()
        {
            Watch();
            if (!paused)
                return;
            paused = false;
            clipEnd += Time.unscaledTime - pausedAt;
            oneShotEnd += Time.unscaledTime - pausedAt;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Watch();
            if (live && clip != null)
                oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.length);
        }

        /// <summary>Plays the clip on a new object at the position, destroyed when the clip has played.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go, clip.length);
        }

        /// <summary>Notices the source being turned on or off, as Unity's OnEnable and OnDisable would.</summary>
        void Watch()
        {
            if (Lifecycle.buildDepth > 0)
                return;
            bool now = isActiveAndEnabled && !gameObject.transform.root.gameObject.isAsset;
            if (now == live)
                return;
            live = now;
            if (!now)
                Stop();
            else if (m_PlayOnAwake && m_audioClip != null)
                Play();
        }
    }
}
