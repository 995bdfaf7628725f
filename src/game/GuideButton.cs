/*
 * Button in the guide list. Instantiate binds a walkthrough, joins the toggle group, labels the
 * button with the level name and, when the toggle turns on, sends the walkthrough to the
 * GuideDisplayPanel found in the scene. The button for the current level starts switched on.
 * Destroying the button unloads the walkthrough and its screenshot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideButton : MonoBehaviour
    {
        public WalkthroughItem WalkthroughData;

        private Toggle _toggle;
        private GuideDisplayPanel _guidePanel;

        private Text _buttonText;

        public void Instantiate(WalkthroughItem walkthroughData, ToggleGroup toggleGroup)
        {
            WalkthroughData = walkthroughData;

            _toggle = GetComponent<Toggle>();
            _toggle.group = toggleGroup;
            _guidePanel = FindObjectOfType<GuideDisplayPanel>();

            _buttonText = GetComponentInChildren<Text>();

            // Название уровня
            _buttonText.text = TextReplaceController.GetLevelName(WalkthroughData.LevelNumber);
            _toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn) _guidePanel.ShowWalkthrough(WalkthroughData);
            });

            // This runs after the listener is added, so the current level's walkthrough is shown
            // at once.
            if (WalkthroughData.LevelNumber == GameController.CurrentLevelNumber) _toggle.isOn = true;
        }

        private void OnDestroy()
        {
            // The screenshot is unloaded first, while the item that refers to it is still loaded.
            Resources.UnloadAsset(WalkthroughData.LevelScreenshot);
            Resources.UnloadAsset(WalkthroughData);
        }
    }
}
