/*
 * A pause panel where the player picks up to three owned artefacts, with the picks stored in the
 * profile as decimal digits. Opening it freezes time, resets highlights, restores the saved picks
 * and shows only artefacts with a level above zero. Closing it restores time and saves the picks.
 * Artefact images, check marks and the profile names "artef1", "artef2" and so on share one index,
 * so the list orders must match.
 */
namespace game
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class СUseArtefactsController : ItemsPanel
    {
        UnityEngine.UI.Text Header; 
        readonly List<UnityEngine.UI.Image> Artefacts = new List<UnityEngine.UI.Image>();
        readonly List<UnityEngine.UI.Image> Checks = new List<UnityEngine.UI.Image>();

        int numberOfSelected;
        int activeArtefactsCount;
        readonly int maxNumberOfSelected = 3;

        private Color startArtefactColor;
        public float startArtefactBrightness = 0.9f;
        private readonly string flagPropertyName = "current_artefs";
        private readonly int flagBase = 10;

        private void Awake()
        {
            startArtefactColor = new Color(startArtefactBrightness, startArtefactBrightness, startArtefactBrightness);
            AddGroup("Artefacts", Artefacts);
            AddGroup("Checks", Checks);
            PanelAwake();
            // Buttons under a child named "new" are appended after the base group, each
            // contributing the first Image found in its hierarchy.
            var newButtons = transform.Find("new");
            if (newButtons != null)
            {
                foreach (UnityEngine.UI.Button button in newButtons.GetComponentsInChildren<UnityEngine.UI.Button>())
                {
                    if (button)
                    {
                        UnityEngine.UI.Image[] images = button.GetComponentsInChildren<Image>();
                        Artefacts.Add(images[0]);
                    }
                }
            }
            Header = gameObject.GetComponentInChildren<UnityEngine.UI.Text>(); 
        }
        internal override void PanelOnEnable()
        {
            if (!ProfileManager.IsExist())
            {
                gameObject.SetActive(false);
                return;
            }

            // Game time stops while the panel is open; OnDisable sets it back to 1.
            Time.timeScale = 0f;
            SetStartColor();
            // Picks are restored before SetArtefactsActive, which then rewrites the header with
            // the fresh owned count.
            loadActivFlags();
            SetArtefactsActive();
            // The tutorial shows once, because its flag is saved before it appears.
            if (ProfileManager.GetProperty("artef1_tutor_ready") == 0)
            {
                ProfileManager.SetProperty("artef1_tutor_ready", 1);
                ProfileManager.SaveProfile();
                var tutorial = transform.Find("artef_tutor");
                tutorial.gameObject.SetActive(true);
            }
        }
        void OnDisable()
        {
            Time.timeScale = 1f;
            SaveActiveFlags();
        }
        void SetStartColor()
        {
            foreach (var art in Artefacts)
            {
                art.color = startArtefactColor;
            }

        }
        void loadActivFlags()
        {
            if (!ProfileManager.IsExist()) return;
            // The checks and the counter are cleared first, so ReChoose toggles from an empty
            // selection.
            numberOfSelected = 0;
            foreach (var check in Checks)
            {
                check.gameObject.SetActive(false);
            }

            int value = ProfileManager.GetProperty(flagPropertyName);
            for (int i = 0; i < maxNumberOfSelected; i++)
            {
                // Reads the lowest digit first, each digit being index + 1. A stored 13 gives
                // index 2, then index 0, and the final digit 0 yields -1, which is skipped.
                int index = value % flagBase - 1;
                value /= flagBase;
                if (index >= 0)
                    ReChoose(index);
            }
        }
        void SaveActiveFlags()
        {
            if (!ProfileManager.IsExist()) return;
            int result = 0;
            for (int i = 0; i < Checks.Count; i++)
            {
                if (Checks[i].gameObject.activeSelf)
                {
                    // Writes the picks as digits in check order: checks 0 and 2 give 1, then 13.
                    // No picks store 0.
                    result *= flagBase;
                    result += i + 1;
                }
            }
            ProfileManager.SetProperty(flagPropertyName, result);
            ProfileManager.SaveProfile();
        }
        void SetArtefactsActive()
        {
            activeArtefactsCount = 0;
            for (int i = 0; i < Artefacts.Count; i++)
            {
                int level = ProfileManager.GetProperty(GetNameByIndex(i));
                // Owned means a profile level above 0. With five owned and two picked, the header
                // reads "2/3", because the total is capped at three.
                Artefacts[i].gameObject.SetActive(level > 0);
                if (level > 0)
                    activeArtefactsCount++;
            }

            string number = numberOfSelected.ToString() + "/" + Mathf.Min(activeArtefactsCount, maxNumberOfSelected).ToString();
            Header.text = TextReplaceController.GetTextWithParameter<string>("Tutorial_Artef3", number);
            if (activeArtefactsCount <= 0)
            {
                // With nothing owned, the panel closes itself, which also runs OnDisable and
                // saves.
                gameObject.SetActive(false);
            }
        }
        public void ButtonPresed(int i)
        {
            PanelOnMouseDown(i);
        }
        internal override void PanelOnMouseDown(int index)
        {
            // Hidden, unowned artefacts cannot be toggled.
            if (Artefacts[index].gameObject.activeSelf)
                ReChoose(index);
        }
        internal override void PanelOnMouseOver(int index)
        {
            ChageTipText(index);
        }
        internal override void PanelOnMouseExit()
        {
            SetStartColor();
        }
        /// <summary>
        /// Toggles a pick. With three already chosen, a new pick is ignored and the header stays
        /// unchanged.
        /// </summary>
        void ReChoose(int i)
        {
            if (Checks[i].gameObject.activeSelf)
            {
                Checks[i].gameObject.SetActive(false);
                numberOfSelected--;
            }
            else if (numberOfSelected < maxNumberOfSelected)
            {
                Checks[i].gameObject.SetActive(true);
                numberOfSelected++;
            }
            else return;
            string number = numberOfSelected.ToString() + "/" + Mathf.Min(activeArtefactsCount, maxNumberOfSelected).ToString();
            Header.text = TextReplaceController.GetTextWithParameter<string>("Tutorial_Artef3", number); 
        }
        public void ChageTipText(int i)
        {
            Tip.transform.position = Artefacts[i].transform.position;
            Tip.gameObject.SetActive(true);
            // The hovered artefact stays lit white until PanelOnMouseExit resets all artefacts to
            // the start colour.
            Artefacts[i].color = Color.white;
            string name = GetNameByIndex(i);
            // Text keys come from the artefact's profile name, for example "artef2_name" and
            // "artef2_text".
            TipTexts[0].text = TextReplaceController.GetTextByKey(name + "_name");
            TipTexts[1].text = TextReplaceController.GetTextByKey(name + "_text");
        }
        string GetNameByIndex(int index)
        {
            return "artef" + (index + 1).ToString();
        }
        /// <summary>
        /// Does nothing here; in this class the tip is hidden only by MouseRealyExit.
        /// </summary>
        internal override void OnMouseExit()
        {
        }
        public void MouseRealyExit()
        {
            Tip.gameObject.SetActive(false);
        }
    }
}
