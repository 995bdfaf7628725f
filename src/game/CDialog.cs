using UnityEngine;

namespace game
{
    public class CDialog : MonoBehaviour
    {

        public Panel DialogPanel;
        ActiveReplicaController replicaController;
        string strings_key;

        int current_string;
        bool notAllText;
        string textPart;
        AudioSource audioSource;

        readonly int maxLength = 150;

        public AudioClip WriteClip;
        bool isLeftActiv = true;

        LevelDialog dialogInfo;

        private void Awake()
        {
            replicaController = DialogPanel.gameObject.GetComponent<ActiveReplicaController>();
        }
        public void MainStart(LevelDialog levelDialog)
        {
            dialogInfo = levelDialog;
            if (dialogInfo == null)
            {
                Debug.Log("DialogInfo not found!");
                HidePanel();
                return;
            }

            audioSource = gameObject.AddComponent<AudioSource>();
            strings_key = dialogInfo.dialogKey;
            isLeftActiv = dialogInfo.dialogLeftFirst;

            // The dialog is skipped when there is no text controller, no base key or no speakers.
            if (!TextReplaceController.IsInstance || strings_key == "" || dialogInfo.dialogSpeakers.Count <= 0)
            {
                HidePanel();
                return;
            }

            DialogPanel.Open();
            current_string = 0;
            replicaController.SetFirstSide(isLeftActiv);
            ShowNextString();
        }

        /// <summary>
        /// Tries "&lt;name&gt;_name" first. If that is untranslated, it drops the part after the
        /// last underscore, so "farmer_2" falls back to "farmer_name"; the fallback needs an
        /// underscore in the name.
        /// </summary>
        string getNameByKey(string _name)
        {
            string name_end = "_name";
            string s = TextReplaceController.GetTextByKey(_name + name_end);
            if (s != _name + name_end) return s;
            _name = _name.Substring(0, _name.LastIndexOf('_'));
            return TextReplaceController.GetTextByKey(_name + name_end);
        }

        public void Next()
        {
            if (!DialogPanel.IsCurrent)
                return;
            ShowNextString();
        }


        void ShowNextString()
        {
            if (WriteClip)
                SoundManager.StartSound(this, audioSource, WriteClip);
            current_string++;

            // Keys are the base key plus a counter starting at 1, for example "intro1", "intro2".
            // Line n uses dialogSpeakers[n - 1], so the list needs one speaker per line.
            var key = strings_key + current_string.ToString();
            var text = key;
            if (TextReplaceController.IsInstance)
                text = TextReplaceController.GetTextByKey(key);
            if (text == key)
            {
                HidePanel();
                return;
            }
            replicaController.SetReplica(text, dialogInfo.dialogSpeakers[current_string - 1]);
            // Game time is frozen while a replica is on screen.
            Time.timeScale = 0f;

        }

        public void HidePanel()
        {
            StopAllCoroutines();
            DialogPanel.Close();
            GetComponentInChildren<StartPanel>(true).Open();
        }
    }
}
