/*
 * In-game menu that pauses sound and freezes time while enabled, and restores both when disabled.
 * ShowSimplePanel opens a confirmation panel whose title comes from the scene name and whose yes
 * button leads to MoveToScene. MoveToScene turns a button name into a scene change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class InGameMenu : MonoBehaviour
    {
        public void ShowSimplePanel(string scene_name)
        {
            // Needs the child path all/simple_panel with title and yes_button; the title key is
            // the scene name plus "_title", e.g. "MapScene_title".
            Transform all = transform.Find("all");
            Transform panel = all.Find("simple_panel");
            panel.Find("title").GetComponent<Text>().text = TextReplaceController.GetTextByKey(scene_name + "_title");
            panel.GetComponent<Panel>().Open();
            Button.ButtonClickedEvent yesClick = panel.Find("yes_button").GetComponent<Button>().onClick;
            // Old listeners are removed so that opening the panel again does not stack extra scene
            // moves.
            yesClick.RemoveAllListeners();
            yesClick.AddListener(() => MoveToScene(scene_name));
        }

        public void MoveToScene(string button_name)
        {
            // MapScene is stored under AfterCartooneScene before every branch.
            ProfileManager.SetString("AfterCartooneScene", "MapScene");
            if (button_name == "continue_button")
            {
                // "continue_button" goes to the level's next cartoon when a config exists and
                // names one; otherwise it goes to the map.
                if (CLevelConfig.Instance && CLevelConfig.Instance.next_cartoon != "")
                {

                    SceneManager.Instance.MoveToScene(CLevelConfig.Instance.next_cartoon);
                }
                else
                {
                    SceneManager.Instance.MoveToScene("MapScene");
                }
            }
            else if (button_name == "Restart")
            {
                SceneManager.Instance.RestartScene();
            }
            else
            {
                // Any other name is taken as a scene name.
                SceneManager.Instance.MoveToScene(button_name);
            }
        }
        void OnEnable()
        {
            SoundManager.SetAllSoundPause(true);
            Time.timeScale = 0;
        }
        void OnDisable()
        {
            SoundManager.SetAllSoundPause(false);
            // Sets timeScale to 1 whatever it was before the menu opened.
            Time.timeScale = 1;
        }
    }
}
