/*
 * Keeps one persistent controller that picks the screen resolution at startup and follows later
 * full-screen toggles. Start loads the warning prefab, reads the saved mode (default "1", full
 * screen) and runs CheckWindowHeght. That coroutine shrinks the window, waits for the desktop size
 * to show in Screen.currentResolution, and derives a full-screen size held between 4:3 and 16:9.
 * It also derives a 16:9 windowed size, then applies the saved mode. Once isResolutionSet is true,
 * LateUpdate saves and reapplies the mode whenever Screen.fullScreen changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CScreenResolutionController : MonoBehaviour
    {
        public static CScreenResolutionController Instance;
        [SerializeField]
        private GameObject WarningPanelPrefab;
        private GameObject WarningPanel;

        private readonly string fullScreenKey = "FullScreen";
        /// <summary>
        /// Starts false. If the game is full screen after setup, the first LateUpdate flips it,
        /// saves "1" and calls SetFullScreen again.
        /// </summary>
        private bool IsCurentFullScreen;

        #region Calc
        private Resolution fullScreenResolution;
        #endregion Calc
        #region WindowMode
        private Resolution lowResolution;
        /// <summary>
        /// Set when the computed windowed height is under 500. Window requests then show the
        /// warning panel and stay full screen.
        /// </summary>
        private bool isFailWindowed;

        #endregion
        #region API
        private bool isResolutionSet;
        void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
        public bool IsFailWindowed
        {
            get
            {
                return isFailWindowed;
            }
        }
        void Start()
        {
            WarningPanelPrefab = Resources.Load<GameObject>("ErrorScreenSizeMessagePanel");
            var isFullScreen = ProfileManager.GetString(fullScreenKey, "1") == "1";
            StartCoroutine(CheckWindowHeght(isFullScreen));
        }

        void SetFullScreen()
        {
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            Screen.SetResolution(fullScreenResolution.width, fullScreenResolution.height, true);
            // The player-prefs write happens one frame after SetResolution, from a coroutine.
            StartCoroutine(PlayerPrefsSetFullscreenToFalse());
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        void SetWindowMode()
        {
            if (isFailWindowed)
            {
                ShowWarningPanel();
                SetFullScreen();
            }
            else
            {
                PlayerPrefs.SetInt("UnitySelectMonitor", 0);
                Screen.SetResolution(lowResolution.width, lowResolution.height, false);
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }
        void ShowWarningPanel()
        {
            // The panel is created once and only reactivated on later warnings.
            if (WarningPanel == null)
            {
                WarningPanel = GameObject.Instantiate(WarningPanelPrefab);
                WarningPanel.GetComponent<Canvas>().worldCamera = Camera.main;
                game.TextReplaceController.SetPanelParametr(WarningPanel);
            }
            else
            {
                WarningPanel.gameObject.SetActive(true);
            }
        }
        IEnumerator CheckWindowHeght(bool isFullScreen)
        {
            PlayerPrefs.SetInt("UnitySelectMonitor", 0);
            fullScreenResolution = new Resolution { width = 320, height = 240 };
            Screen.SetResolution(320, 240, false);
            Debug.Log("SetResolution 320X240 windowed");
            // Each pass samples after the frame ends and again on the next frame, keeping the
            // widest reported resolution. It stops once the width passes 320 or after 128 passes.
            for (int j = 0; j < 128 && fullScreenResolution.width <= 320; j++)
            {
                yield return new WaitForEndOfFrame();
                if (fullScreenResolution.width < Screen.currentResolution.width)
                {
                    fullScreenResolution = Screen.currentResolution;
                }
                yield return null;
                if (fullScreenResolution.width < Screen.currentResolution.width)
                {
                    fullScreenResolution = Screen.currentResolution;
                }
            }
            // A size under 100 in either dimension quits the application.
            if (fullScreenResolution.width < 100 || fullScreenResolution.height < 100)
            {
                Debug.Log("Lowest resolution:" + fullScreenResolution.width.ToString() + "X" + fullScreenResolution.height.ToString());
                Application.Quit();
            }
            // Narrower than 4:3 cuts the height: 1280x1024 fails 3840 < 4096, so the height
            // becomes 960.
            if (fullScreenResolution.width * 3 < fullScreenResolution.height * 4)
            {
                Debug.Log("Bad monitor (< 4/3):" + fullScreenResolution.width.ToString() + "X" + fullScreenResolution.height.ToString());
                fullScreenResolution.height = fullScreenResolution.width * 3 / 4;
            }
            // Wider than 16:9 cuts the width: 2560x1080 has 23040 > 17280, so the width becomes
            // 1920.
            if (fullScreenResolution.width * 9 > fullScreenResolution.height * 16)
            {
                fullScreenResolution.width = fullScreenResolution.height * 16 / 9;
            }
            // Uses the live desktop resolution, not the clamped size. For 1920x1080, min(90, 106)
            // = 90 gives a 1440x810 window.
            var windowUnit = Mathf.Min(Screen.currentResolution.height / 12, Screen.currentResolution.width / 18);
            lowResolution = new Resolution { height = windowUnit * 9, width = windowUnit * 16 };
            // Under 500 means a unit of 55 or less, for example a desktop under 672 pixels high or
            // 1008 wide.
            if (lowResolution.height < 500)
            {
                Debug.Log("Small monitor for windowed:" + lowResolution.width.ToString() + "X" + lowResolution.height.ToString());
                isFailWindowed = true;
            }

            if (isFullScreen)
            {
                SetFullScreen();
            }
            else
            {
                SetWindowMode();
            }
            isResolutionSet = true;
        }
        IEnumerator PlayerPrefsSetFullscreenToFalse()
        {
            yield return null;
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
        }
        void LateUpdate()
        {
            if (!isResolutionSet)
            {
                return;
            }
            // Reacts only to changes after setup, such as the player toggling full screen. It
            // saves the new mode and applies it through the same methods as startup.
            if (Screen.fullScreen != IsCurentFullScreen)
            {
                IsCurentFullScreen = !IsCurentFullScreen;
                ProfileManager.SetString(fullScreenKey, IsCurentFullScreen ? "1" : "0");
                if (IsCurentFullScreen)
                {
                    SetFullScreen();
                }
                else
                {
                    SetWindowMode();
                }
            }
        }
        #endregion
    }
}
