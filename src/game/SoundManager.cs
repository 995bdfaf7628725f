/*
 * Plays menu and level music, ambient loops, button feedback and timed effect sounds, and applies
 * volume settings from the profile. Initialize must run first: it sets the static instance and
 * adds three sources on this object, for music, button sounds and ambient. On each scene load it
 * hooks click and hover sounds onto every button under every canvas and picks that scene's music.
 * The global pause and volume helpers change every other AudioSource but skip this object's own
 * sources.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using System.Collections.Generic;
using static game.CommonIncludes;

namespace game
{
public class SoundManager : MonoBehaviour
{
    private static SoundManager Instance; 
    public SoundManagerConfig Config;
    AudioSource innerAudio;
    AudioSource buttonSoundSource;
    AudioSource ambient;
     
   
    /// <summary>
    /// Range 0 to 1, from profile values of 0 to 100 divided by 100 in Initialize.
    /// </summary>
    public static float soundVolume = 1.0f;
    public static float musicVolume = 1.0f;
    public static SoundManagerConfig GetSoundManagerConfig()
    {
        return Instance.Config;
    }
    /// <summary>
    /// The value is only stored; sources pick it up when StartSound, a button sound or
    /// SetAllSoundVolume next uses it.
    /// </summary>
    public static void SetSoundVolume(float v) { soundVolume = v;  }
    public static void SetMusicVolume(float v)
    {
        musicVolume = v;
        if (Instance )
        {
            Instance.innerAudio.volume = v;
            // Ambient always plays at half the music level, so 0.8 gives 0.4.
            Instance.ambient.volume = v * 0.5f;
            // Stops a fade-in coroutine that would otherwise overwrite the volume just set.
            Instance.StopAllCoroutines();
        }
    }
    public static void SetAllSoundPause(bool b)
    {
        GameObject SoundObj = Instance ? Instance.gameObject : null; 
        var allSounds = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var sound in allSounds)
        {   
            if (sound.gameObject == SoundObj) continue;
            if (b)
                sound.Pause();
            else
                sound.UnPause();
        }

    }
    public static void SetAllSoundVolume()
    {

        GameObject soundManagerObj = Instance ? Instance.gameObject : null;
        var allSounds = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var sound in allSounds)
        {   
            if (sound.gameObject == soundManagerObj) continue;
            sound.volume = soundVolume;     
        }

    }

    private void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }
    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void Initialize(SoundManagerConfig _config)
    {
        Config = _config;
        DontDestroyOnLoad(gameObject);
        Instance = this;

        innerAudio = gameObject.AddComponent<AudioSource>();
        innerAudio.playOnAwake = false;
        innerAudio.loop = true;
         
        buttonSoundSource = gameObject.AddComponent<AudioSource>();
        buttonSoundSource.playOnAwake = false;
        buttonSoundSource.volume = 1.0f;

        //ambient
        ambient = gameObject.AddComponent<AudioSource>();
        ambient.playOnAwake = false;
        ambient.loop = true;

        //установка громкости 
        SetSoundVolume(ProfileManager.GetCommonProperty("sound_volume") / 100.0f);
        SetMusicVolume(ProfileManager.GetCommonProperty("music_volume") / 100.0f);

    }
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        OnSceneLoadedHandler();
    }
    void OnSceneLoadedHandler()
    {
        SetSoundOnAllButtons();
        // Cancels fade-ins started for the previous scene before new music is chosen.
        StopAllCoroutines();
        StartSceneMusic();
    }
    void SetSoundOnAllButtons()
    {
        var canvases = FindObjectsOfType<Canvas>(); 
        foreach (var c in canvases)
        {
            // The true argument includes inactive buttons, so buttons in hidden panels also get
            // sounds.
            var buttons = c.gameObject.GetComponentsInChildren<Button>(true);
            foreach (var b in buttons)
            {
                b.onClick.AddListener(ButtonClick);
                EventTrigger e_Trigger = b.gameObject.AddComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.PointerEnter,
                };
                entry.callback.AddListener((e) => { ButtonPointerEnter(); });
                e_Trigger.triggers.Add(entry);

            }
        }
    }

    public static void PauseSceneMusic()
    { 
        if (Instance && Instance.innerAudio)
        {
             Instance.innerAudio.Stop();
        }
        if (Instance && Instance.ambient)
        {
            Instance.ambient.Stop();
        }
    }

    public static void ContinueSceneMusic()
    {

        if (Instance && Instance.innerAudio && !Instance.innerAudio.isPlaying && Instance.innerAudio.clip != null)
        {
            Instance.innerAudio.Play();
        }
        if (Instance && Instance.ambient && !Instance.ambient.isPlaying && Instance.ambient.clip != null)
        {
            Instance.ambient.Play();
        }
    }
    public static void StartSceneMusic()
    {
        if (!Instance)
            return;
        if (!Instance.Config.MainMenu)
            return;
        if (Instance.innerAudio == null)
            return;

        Instance.ambient.Stop();
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // Menu music starts only while the music source has no clip yet; otherwise the current
        // music keeps playing.
        if (sceneName.Contains("MainMenu") && Instance.innerAudio.clip == null)
        {
            SetOrContinueAudioClip(Instance.innerAudio, Instance.Config.MainMenu, musicVolume);
        }

        // Level scenes, matched by "evel" in the name, get a random setting track. If that track
        // is already playing, SetOrContinueAudioClip leaves it alone. Scenes matching neither case
        // keep the current music, with ambient stopped.
        if (sceneName.Contains("evel"))
        {
            AudioClip newMusic = Instance.Config.SettingSounds[Random.Range(0, Instance.Config.SettingSounds.Count)];
            SetOrContinueAudioClip(Instance.innerAudio, newMusic, musicVolume);
        }
    }
    private static void SetOrContinueAudioClip(AudioSource audioSorce, AudioClip newClip, float volume)
    {
        // A switch happens when the clip differs or has stopped, and the old clip's audio data is
        // unloaded before it.
        if (audioSorce.clip != newClip || !audioSorce.isPlaying)
        {
            if (audioSorce.clip)
            {
                audioSorce.clip.UnloadAudioData();
            }

            audioSorce.Stop();
            if (newClip != null)
            {
                audioSorce.clip = newClip;
                audioSorce.Play();
                // The lerp callback writes values from 0 toward the target volume into this
                // source; SetMusicVolume and scene loads cut it short through StopAllCoroutines.
                Instance.StartCoroutine(UniversalTimeLerp(0, volume, 4, v => { audioSorce.volume = v; }));
            }
        }
    }

    public static void ButtonClick()
    {
        // Skipped while the button source is still playing, so rapid clicks or hovers do not stack
        // sounds.
        if (Instance && !Instance.buttonSoundSource.isPlaying)
        {    
            Instance.buttonSoundSource.PlayOneShot(Instance.Config.ButtonClickClip, soundVolume);
        }
    }


    public static void ButtonPointerEnter()
    {
        if (Instance && !Instance.buttonSoundSource.isPlaying)
        { 
            Instance.buttonSoundSource.PlayOneShot(Instance.Config.ButtonPointerEnter, soundVolume); 
        }
    }

    public static void StartAmbient(AudioClip clip)
    {
        Instance.ambient.clip = clip;
        Instance.ambient.Play();
    }
    // The pending stop timer of each sender's looped sound, so a new sound cancels it.
    static readonly Dictionary<MonoBehaviour, Coroutine> stopTimers = new Dictionary<MonoBehaviour, Coroutine>();
    public static void StartSound(MonoBehaviour sender, AudioSource audioSorce, AudioClip clip,  float time = 0)
    {
        if (!clip)
            return;
        // Cancels this sender's earlier stop timer so it cannot cut off the sound started now.
        if (sender && stopTimers.TryGetValue(sender, out var stopTimer) && stopTimer != null)
            sender.StopCoroutine(stopTimer);
        audioSorce.Stop();
        audioSorce.clip = clip; 
        audioSorce.volume = soundVolume;

        // Counts the whole repeats of the clip that fit in time. A 2 s clip with time 7 gives i =
        // 3, so it loops and stops after 6 s. Time 3 gives 1 and plays once, as does the default
        // 0.
        int i = (int)(time / clip.length);
        if (i <= 1)
        {
            audioSorce.loop = false;
            audioSorce.Play();
        }
        else
        {
            audioSorce.loop = true;
            audioSorce.Play();
            // The timer runs on the sender, so it is tied to that object; with a null sender, a
            // long sound keeps looping with no timer.
            if (sender)
                stopTimers[sender] = sender.StartCoroutine( StopSoundAfter(i * clip.length,audioSorce));
        }
    }
    internal static void StartButtonSound(AudioClip clip)
    {
        if (clip == null) return;
        Instance.buttonSoundSource.PlayOneShot(clip, soundVolume);
    }
    static IEnumerator StopSoundAfter(float second, AudioSource audioSorce)
    {
        yield return new WaitForSeconds(second);
        audioSorce.Stop();
    }
}
}
