using UnityEngine;

namespace game
{
    public class InGameDialog : MonoBehaviour
    {
        public LevelDialog endLevelDialog;
        bool isDelaedStart;
        public string DialogKey;
        CDialog dialog;
        /// <summary>
        /// The dialog only starts later, in Update, and only if the game was paused when this was
        /// called.
        /// </summary>
        public void StartInGameDialog(CDialog _dialog)
        {
            dialog = _dialog;
            if (Time.timeScale == 0)
            {
                isDelaedStart = true;
            }
        }

        private void Update()
        {
            if (!isDelaedStart)
            {
                return;
            }
            // Waits until time runs again, so the dialog opens once the pause ends.
            if (Time.timeScale == 0)
            {
                return;
            }
            isDelaedStart = false;
            if (endLevelDialog)
            {
                dialog.MainStart(endLevelDialog);
            }
        }
    }
}
