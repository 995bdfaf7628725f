/*
 * Shows the splash logos listed in StreamingAssets/Logos/Logos.xml one after another, then loads
 * the main menu. Start fills three parallel lists (sprite, time, skip flag) that share one index.
 * Update counts _currentTime down to fade the current image in and out, and NextLogo frees the
 * finished sprite and advances the index until it passes the last logo.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLogoScene : MonoBehaviour
    {
        public Image mainImage;
        public float timeToHide = 1f;

        private readonly List<Sprite> _sprites = new List<Sprite>();
        private int _currentIndex = -1;

        private readonly List<int> _times = new List<int>();
        private readonly List<bool> _skippables = new List<bool>();

        private float _middleTime;
        
        private float _currentTime;
        private bool _currentSkippable;
        
        
        
        /// <summary>
        /// White with zero alpha. It is copied as a template, so only the alpha of the image tint
        /// ever changes.
        /// </summary>
        private readonly Color _fadeColor = new Color(1,1,1,0);
     
        // Start is called before the first frame update
        void Start()
        {
            string xmlPath = Application.streamingAssetsPath + "/Logos/Logos.xml";
            if (File.Exists(xmlPath))
            {
                string fileText;
                using (StreamReader streamReader = new StreamReader(xmlPath))
                {
                    fileText = streamReader.ReadToEnd();
                }
            
                var xmlDoc = new XmlDocument();
                // A null resolver stops the parser from loading external DTDs or entities that the
                // file refers to.
                xmlDoc.XmlResolver = null;
                
                Debug.Log(fileText);
                
                xmlDoc.LoadXml(fileText);
            
                if(xmlDoc.DocumentElement?.Name=="Logos")
                {
                    foreach (XmlNode node in xmlDoc.DocumentElement)
                    {
                        // Attributes are taken by position, not by name: the image path under
                        // StreamingAssets, the display time in milliseconds, and a skip flag that
                        // is true when its value starts with 't'. A logo whose image file is
                        // missing is left out of all three lists.
                        if (node.Name == "Logo" && node.Attributes != null && node.Attributes.Count >= 3)
                        {
                            string path = Application.streamingAssetsPath + "/" + node.Attributes[0].Value;
                            if (File.Exists(path))
                            {
                                _sprites.Add(CommonIncludes.LoadNewSprite(path));
                                _times.Add(int.Parse(node.Attributes[1].Value));
                                _skippables.Add(node.Attributes[2].Value[0] == 't');
                            }
                        }
                    }
                }
            }
            
            Debug.Log("End xml read");
            NextLogo();
            // This is added after StartLogo has computed _middleTime, so the first logo starts
            // with a negative alpha and stays invisible for an extra half second before it fades
            // in.
            _currentTime += 0.5f;
        }


        private void NextLogo()
        {
            if (_currentIndex >= 0 && _currentIndex < _sprites.Count)
            {
                Destroy(_sprites[_currentIndex]);
            }
            _currentIndex++;
            if (_currentIndex >= _sprites.Count)
            {
                return;
            }
            StartLogo(_currentIndex);
        }

        private void StartLogo(int index)
        {
            mainImage.color = _fadeColor;
            mainImage.sprite = _sprites[index];
            _currentSkippable = _skippables[index];

            // Example: 2000 ms with timeToHide 1 gives 4 s and a _middleTime of 2. Alpha climbs
            // from 0 at 4 s to 1 at 3 s, goes above 1 around the middle, and comes back to 1 at 1
            // s and to 0 at 0 s.
            _currentTime = _times[index] / 1000f + 2 * timeToHide;

            _middleTime = _currentTime / 2;
        }
        
        // Update is called once per frame
        void Update()
        {
            if (Input.anyKeyDown && _currentSkippable)
            {
                NextLogo();
            }
            
            _currentTime -= Time.deltaTime;
            Color newColor = _fadeColor;
            newColor.a = (_currentTime > _middleTime ? _middleTime * 2 - _currentTime : _currentTime) / timeToHide;
            mainImage.color = newColor;
            
            if (_currentTime < 0)
            {
                NextLogo();
            }

            if (_currentIndex >= _sprites.Count)
            {
                MoveToNextScene();
            }
        }

        private void MoveToNextScene()
        {
            SceneManager.Instance.MoveToScene("MainMenuScene");
        }
    }
}
