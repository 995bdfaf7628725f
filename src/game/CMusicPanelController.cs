/*
 * Runs a soundtrack panel whose play buttons play one clip at a time through a scene AudioSource
 * while the scene music is paused. lastImage tracks which button shows the stop icon. Tracks can
 * also be copied as mp3 files into a folder under the user's Documents, and the panel can open
 * that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace game
{
    public class CMusicPanelController : MonoBehaviour
    {
        public Sprite playSprite;
        public Sprite stopSprite;
        public AudioClip[] AudioClips;
        public GameObject SaveText;

        private AudioSource audioSource;
        private Image lastImage;
        
        public string resource_path = "assets/music";
        private string document_path;
        void Awake()
        {
            document_path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            SaveText.GetComponent<Text>().text = TextReplaceController.GetTextWithParameter("saveTo", Application.productName + "_OST");
            // The folder is Documents/<product name>_OST and is created up front; CreateDirectory
            // does nothing if the folder already exists.
            document_path = Path.Combine(document_path, Application.productName + "_OST");

            Directory.CreateDirectory(document_path);
            
            // Uses the first AudioSource found among the active scene objects, which is not
            // necessarily one on this object.
            audioSource = FindObjectOfType<AudioSource>();
        }

        private void OnEnable()
        {
            lastImage = null;
            // Scene music stays paused while the panel is open and resumes in OnDisable. The
            // panel's volume follows the music volume.
            SoundManager.PauseSceneMusic();
            audioSource.volume = SoundManager.musicVolume;
            SaveText.SetActive(false);
        }

        private void OnDisable()
        {
            stopMusic();
            SoundManager.StartSceneMusic();
        }

        public void playBottonClick(Image img)
        {
            bool isPlayButton = img.sprite == playSprite;
            // The track number is the single digit at position 6 of the image name, so an image
            // named button3 plays AudioClips[3].
            int buttonIndex = int.Parse(img.name[6].ToString());

            if (isPlayButton)
            {
                playMusic(buttonIndex);
            }
            else
            {
                stopMusic();
            }
            
            if (isPlayButton)
            {
                img.sprite = stopSprite;
            }
            else
            {
                img.sprite = playSprite;
            }
            
            
            // Remembers this button so that the next play, or closing the panel, resets its icon.
            lastImage = img;
        }

        private void stopMusic()
        {
            audioSource.Stop();
            if(lastImage != null)
                lastImage.sprite = playSprite;
            lastImage = null;
        }

        private void playMusic(int index)
        {
            stopMusic();
            audioSource.clip = AudioClips[index];
            audioSource.Play();
        }

        public void goToFolder()
        {
            if (!Directory.Exists(document_path)) 
                Directory.CreateDirectory(document_path);
            
            // Opens the folder through the operating system's shell, which is why UseShellExecute
            // is set.
            Process.Start(new ProcessStartInfo(document_path) { UseShellExecute = true });
        }

        public void copyFile(Button button)
        {
            SaveText.SetActive(true);

            if (!Directory.Exists(document_path)) 
                Directory.CreateDirectory(document_path);

            // A leading slash is added because the folders are joined to the file name with
            // plain string concatenation.
            string filePath = "/" + button.name + ".mp3";
            // Nothing is copied if the track is already saved or is missing from resource_path,
            // which is relative to the working directory. A button named track1 copies
            // assets/music/track1.mp3. The saved notice is shown either way.
            if (!File.Exists(document_path+filePath) && File.Exists(resource_path + filePath))
                File.Copy(resource_path + filePath, document_path + filePath);
        }
        
    }
}
