/*
 * Loading screen. It picks a random background, shows the level name and a quote when the target
 * scene is a level, fills the progress bar while SceneManager loads, and then destroys itself.
 * DontDestroyOnLoad keeps it alive across the load it is driving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;

namespace game
{
    public class CLoadingScene : MonoBehaviour
    {
        public float max_timer = 3f;
        public Image progress;
        public Sprite HeroineSprite;
        public Image Photo;
        public List<Sprite> LoadingBackgrounds;
        public Text Name;
        float amountSpeed = 1f;

        public Text QuoteText;

        void Start()
        {
            bool isLevel = SceneManager.Instance.next_scene.Contains("evel");
            SetRandomBack();
            ChooseCurentImage(isLevel);
            // Time scale is reset to 1 in case the previous scene was paused.
            Time.timeScale = 1;
            StartCoroutine(Load(false));
            DontDestroyOnLoad(gameObject);
        }

        private void SetRandomBack()
        {
            Photo.sprite = LoadingBackgrounds[Random.Range(0, LoadingBackgrounds.Count)];
        }

        IEnumerator Load(bool isLevel)
        {
            progress.transform.GetChild(0).gameObject.SetActive(false);
            SceneManager.Instance.StartLoading();
            float startTime = Time.unscaledTime;
            progress.fillAmount = 0;
            SceneManager.Instance.ActivateScene();
            while (SceneManager.Instance.GetLoadProgress() < 1f)
            {
                yield return null;
                // Load progress fills 14/15 of the bar and time adds 1/30 per second: 90% loaded
                // after 3 s gives 0.84 + 0.1 = 0.94.
                progress.fillAmount = (SceneManager.Instance.GetLoadProgress() * 14f / 15f) + ((Time.unscaledTime - startTime) / 30f);
                Debug.Log("Load 1 / 2 progress: " + progress.fillAmount);
            }


            if (isLevel)
            {
                progress.transform.GetChild(0).gameObject.SetActive(true);
                // Shows the hint child and waits for any key.
                while (!Input.anyKey)
                    yield return null;
            }

            float timer = Time.unscaledTime - startTime;
            // Keeps the screen up for at least 1 s in total, and the bar ends near 14/15 + 1/30,
            // about 0.97.
            while (timer < 1f)
            {
                progress.fillAmount = (14f / 15f) + timer / 30f;
                Debug.Log("Load 2 / 2 progress: " + progress.fillAmount);
                yield return null;
                timer = Time.unscaledTime - startTime;
            }
            Destroy(gameObject);
        }


        private void ChooseCurentImage(bool isLevel)
        {
            if (isLevel)
            {
                // For a level, the "Line" child is hidden and the name and quote are filled.
                // Otherwise the whole name block is hidden.
                transform.Find("Line").gameObject.SetActive(false);
                Name.text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
                QuoteText.text = TextReplaceController.GetTextThroughParameter<int>("ToLevelString", GameController.CurrentLevelNumber);
            }
            else
                Name.transform.parent.gameObject.SetActive(false);
        }

    }
}
