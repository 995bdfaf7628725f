using UnityEngine;

namespace game
{
    /// <summary>
    /// Holds a dialog until the game runs: Update checks the pending flag every frame, waits while
    /// Time.timeScale is 0, then clears the flag and starts endLevelDialog.
    /// </summary>
    public class InGameDialog : MonoBehaviour
    {
        public LevelDialog endLevelDialog;
        bool isDelaedStart;
        public string DialogKey;
        CDialog dialog;
        /// <summary>
        /// The dialog only starts later, in Update, once the game is not paused.
        /// </summary>
        public void StartInGameDialog(CDialog _dialog)
        {
            dialog = _dialog;
            isDelaedStart = true;
        }

        private void Update()
        {
            if (!isDelaedStart)
            {
                return;
            }
            if (Time.timeScale == 0)
            {
                return;
            }
            isDelaedStart = false;
            // Without an endLevelDialog the pending start is used up and nothing is shown.
            if (endLevelDialog)
            {
                dialog.MainStart(endLevelDialog);
            }
        }
    }
}
