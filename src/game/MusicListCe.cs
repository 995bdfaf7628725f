/*
 * Music list with playback and export. Awake builds one panel per track from the prefab, each with
 * a play toggle in a shared group and a button that copies the track's mp3 from
 * StreamingAssets/Music to the save folder. Turning a toggle on pauses the scene music and plays
 * the clip, and Update moves on to the next track when a clip ends. Disabling turns every toggle
 * off and resumes the scene music; destroying restarts it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MusicListCe : MonoBehaviour
    {
        public List<MusicTrackItem> MusicTracks;

        public GameObject MusicTrackPrefab;

        public Text SaveText;

        /// <summary>
        /// Used both ways: toggle to clip for playing, and clip to toggle through reverse search in
        /// PlayNextTrack.
        /// </summary>
        private readonly Dictionary<Toggle, AudioClip> _playTogglesToTrackDict = new Dictionary<Toggle, AudioClip>();

        private AudioSource _audioSource;

        /// <summary>
        /// True between play and an explicit stop, so Update advances only when a clip ends on its
        /// own.
        /// </summary>
        private bool _isAudioUnpaused;

        private string _musicSourceDirectory;

        public void UploadTrack(MusicTrackItem track)
        {
            Directory.CreateDirectory(GameController.AudioSavePath);
            var sourceFullPath = Path.Combine(_musicSourceDirectory, track.Filename + ".mp3");
            // The saved name is the product name, a space, then the source file name, e.g.
            // Filename "Theme" becomes the product name followed by " Theme.mp3".
            var saveFullPath = Path.Combine(GameController.AudioSavePath, Application.productName + " " + Path.GetFileName(sourceFullPath));
            
            // An existing copy is not overwritten and a missing source is skipped, but the saved
            // message shows either way.
            if (!File.Exists(saveFullPath) && File.Exists(sourceFullPath))
                File.Copy(sourceFullPath, saveFullPath);

            ShowSaveText();
        }

        private void ShowSaveText()
        {
            // Restarts the message, so repeated clicks reset its 4-second display; the 0.1 s hide
            // makes the re-show visible.
            SaveText.StopAllCoroutines();
            SaveText.StartCoroutine(AnimateSaveText());
        }

        private IEnumerator AnimateSaveText()
        {
            SaveText.enabled = false;
            yield return new WaitForSeconds(0.1f);
            SaveText.enabled = true;
            yield return new WaitForSeconds(4);
            SaveText.enabled = false;
        }

        private void Awake()
        {
            _musicSourceDirectory = Path.Combine(Application.streamingAssetsPath, "Music");
            _audioSource = gameObject.AddComponent<AudioSource>();
            _audioSource.playOnAwake = false;
            GenerateMusicList();

            SaveText.text = TextReplaceController.GetTextWithParameter("file_saved_to_folder", GameController.AudioSavePath);
        }

        private void GenerateMusicList()
        {
            ToggleGroup toggleGroup = gameObject.AddComponent<ToggleGroup>();
            // Lets every toggle be off, which means nothing is playing.
            toggleGroup.allowSwitchOff = true;

            MusicTracks.ForEach(track =>
            {
                var trackPanel = Instantiate(MusicTrackPrefab, transform);
                trackPanel.GetComponentInChildren<Text>().text = track.Filename;
                Toggle playToggle = trackPanel.GetComponentInChildren<Toggle>();
                _playTogglesToTrackDict[playToggle] = track.MusicTrack;
                playToggle.onValueChanged.AddListener(isOn =>
                {
                    // When the group turns the previous toggle off, its pause handler runs too.
                    if (isOn) OnPlayTogglePressed(playToggle);
                    else OnPauseTogglePressed(playToggle);
                });
                playToggle.group = toggleGroup;

                Button downloadButton = trackPanel.GetComponentInChildren<Button>();
                downloadButton.onClick.AddListener(() => { UploadTrack(track); });
            });
        }

        private void OnPlayTogglePressed(Toggle toggle)
        {
            SoundManager.PauseSceneMusic();
            _audioSource.clip = _playTogglesToTrackDict[toggle];
            _audioSource.Play();
            _isAudioUnpaused = true;
        }

        private void OnPauseTogglePressed(Toggle toggle)
        {
            AudioClip clip = _playTogglesToTrackDict[toggle];
            // Only the toggle whose clip is loaded stops playback; turning off any other toggle
            // leaves it alone.
            if (_audioSource.clip == clip)
            {
                _audioSource.Stop();
                _isAudioUnpaused = false;
            }
        }

        private void OnEnable()
        {
            // Volume is read on each enable, so changes made while the list is open are not
            // applied.
            _audioSource.volume = SoundManager.musicVolume;
        }

        private void OnDisable()
        {
            // Each toggle turned off runs the pause handler, which stops playback before the scene
            // music resumes.
            foreach (var playToggle in _playTogglesToTrackDict.Keys)
                playToggle.isOn = false;
            SoundManager.ContinueSceneMusic();
        }

        private void OnDestroy()
        {
            SoundManager.StartSceneMusic();
        }

        private void Update()
        {
            if (!_audioSource.isPlaying && _isAudioUnpaused)
                PlayNextTrack();
        }

        private void PlayNextTrack()
        {
            var currentTrack = _audioSource.clip;
            var currentToggle = _playTogglesToTrackDict.FirstOrDefault(x => x.Value == currentTrack);
            // Turning the current toggle off stops it and clears the flag; turning the next one on
            // plays it and sets the flag again.
            currentToggle.Key.isOn = false;

            // An unknown clip gives -1 + 1 = 0, the first track; with 5 tracks the last one (4)
            // gives 5, which wraps to 0.
            var nextTrackIndex = MusicTracks.FindIndex(trackItem => trackItem.MusicTrack == currentTrack) + 1;
            if (nextTrackIndex >= MusicTracks.Count)
                nextTrackIndex = 0;

            var nextTrack = MusicTracks[nextTrackIndex].MusicTrack;
            var nextToggle = _playTogglesToTrackDict.FirstOrDefault(x => x.Value == nextTrack);
            nextToggle.Key.isOn = true;
        }
    }
}
