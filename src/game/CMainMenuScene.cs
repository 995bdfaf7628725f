/*
 * Handles the main menu buttons for quitting and for entering the map.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CMainMenuScene : MonoBehaviour
    {
        [SerializeField] private Panel collection_close_panel;
        [SerializeField] private Panel game_mode_panel;
        public Text playerName;

        public void QuitGame()
        {
            Application.Quit();
        }

        public void MoveToMapScene()
        {
            string mapSceneName = "MapScene";
            // An unset or zero flag means the map has never been opened. The flag is set, and the
            // first cartoon plays and is told to continue to MapScene.
            if (ProfileManager.GetProperty("Map_first_start") <= 0)
            {
                ProfileManager.SetProperty("Map_first_start", 1);
                ProfileManager.SetString("AfterCartooneScene", "MapScene");
                mapSceneName = "cartoon_1";                
            }
            SceneManager.Instance.MoveToSceneFast(mapSceneName, 3);
        }
    }
}
