/*
 * Drives one achievement medal in the UI: a parent calls parentStart with the shared tooltip
 * bubble, then setRichedValue with the player's current count, then setFullTipText. setRichedValue
 * compares the count against the thresholds in Levels, tints the medal's three images when a level
 * is reached and returns the next threshold to aim for. Mouse enter and exit show or hide the
 * shared bubble with the stored tip lines and brighten or dim the images, choosing the tint from
 * the current colour state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Award : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Count passed to the last setRichedValue call; isGoldMedal compares it with the top
        /// level.
        /// </summary>
        public int lastValue;
        /// <summary>
        /// Thresholds in ascending order; index 0 is the first medal level and the last entry is
        /// the top one.
        /// </summary>
        [SerializeField]
        private List<int> Levels;

        /// <summary>
        /// Name, description and progress line, in that order, handed to the bubble on hover.
        /// </summary>
        public string[] TipText;

        private AwardBubble buble;

        private Image self;
        private Image bg;
        private Image frame;

        private Color startAlphaColor = new Color(1f, 1f, 1f, (40f / 255f));
        /// <summary>
        /// Shadow tints have zero alpha, so an unreached medal is invisible; the normal tints use
        /// the default alpha of 1. Highlight and Downlight detect the state by comparing against
        /// these exact values.
        /// </summary>
        private Color shadowColor = new Color(0.5f, 0.5f, 0.5f, 0f);
        private Color highlightedShadowColor = new Color(0.7f, 0.7f, 0.7f, 0f);
        private Color normalColor = new Color(0.5f, 0.5f, 0.5f);
        private Color highlightedNormalColor = new Color(0.7f, 0.7f, 0.7f);

        #endregion

        #region Methods

        public void parentStart(AwardBubble _buble)
        {
            buble = _buble;
            // Relies on hierarchy order: the first Image is the background, the second the medal
            // icon and the third the frame; fewer than three throws.
            Image[] myImgs = GetComponentsInChildren<Image>();
            bg = myImgs[0];
            self = myImgs[1];
            frame = myImgs[2];
            self.color = shadowColor;
            bg.color = shadowColor;
            frame.color = shadowColor;
            // Recreated so each parentStart resets the tip lines before setFullTipText fills them.
            TipText = new string[3];
            if (Levels.Count <= 0)
            {
                Debug.Log(name);
            }
        }

        public bool isGoldMedal()
        {
            return Levels[Levels.Count - 1] <= lastValue;
        }

        public int setRichedValue(int value)
        {
            lastValue = value;
            // Scans from the top level down, so the first hit is the highest level reached.
            // Example with Levels 5, 10, 20: value 12 misses 20, hits 10 and returns 20; value 25
            // returns 0; value 3 reaches nothing and returns 5.
            for (int i = Levels.Count - 1; i >= 0; i--)
            {
                if (value >= Levels[i])
                {
                    self.color = normalColor;
                    bg.color = normalColor;
                    frame.color = normalColor;
                    if (i == Levels.Count - 1)
                    {
                        return 0;
                    }
                    else
                    {
                        return Levels[i + 1];
                    }
                }
            }
            // No level reached: hides the bubble and undoes any hover highlight before returning
            // the first threshold.
            OnMouseExit();
            return Levels[0];
        }

        internal void setFullTipText(string tipName, string tipText, string tipResult)
        {
            TipText[0] = tipName;
            TipText[1] = tipText;
            TipText[2] = tipResult;
            FindTextAndFill("name", tipName);
            FindTextAndFill("text", tipText);
            FindTextAndFill("result", tipResult);
        }

        private void FindTextAndFill(string textName, string text)
        {
            // Finds a direct child by name; a missing child or a missing Text component is skipped
            // silently.
            var node = transform.Find(textName);
            if(!node)
            {
                return;
            }

            var textComponent = node.GetComponent<Text>();
            if (!textComponent)
            {
                return;
            }
            textComponent.text = text;
        }

        private void OnMouseEnter()
        {
            // Unity calls this when the pointer enters the object's collider.
            buble.Show(transform.position, TipText);
            Highlight();
        }

        private void OnMouseExit()
        {
            buble.Hide();
            Downlight();
        }

        private void Highlight()
        {
            // The two checks run in sequence, but a shadow tint becomes the highlighted shadow
            // tint, which cannot match normalColor, so at most one branch changes the colours.
            if (self.color == shadowColor)
            {
                self.color = highlightedShadowColor;
                bg.color = highlightedShadowColor;
                frame.color = highlightedShadowColor;
            }
            if (self.color == normalColor)
            {
                self.color = highlightedNormalColor;
                bg.color = highlightedNormalColor;
                frame.color = highlightedNormalColor;
            }
        }

        private void Downlight()
        {
            if (self.color == highlightedShadowColor)
            {
                self.color = shadowColor;
                bg.color = shadowColor;
                frame.color = shadowColor;
            }
            if (self.color == highlightedNormalColor)
            {
                self.color = normalColor;
                bg.color = normalColor;
                frame.color = normalColor;
            }
        }

        #endregion
    }
}
