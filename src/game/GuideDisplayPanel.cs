/*
 * Fills the guide view with a walkthrough's screenshot and text, then sets the scrollbar back to
 * 1, which is the top for the default bottom-to-top direction. Awake looks for the scrollbar among
 * inactive children too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideDisplayPanel : MonoBehaviour
    {
        public Image WalkthroughImage;
        public Text WalkthroughText;

        private Scrollbar _scrollbar;

        private void Awake()
        {
            _scrollbar = GetComponentInChildren<Scrollbar>(true);
        }

        public void ShowWalkthrough(WalkthroughItem walkthrough)
        {
            WalkthroughImage.sprite = walkthrough.LevelScreenshot;
            WalkthroughText.text = walkthrough.GetWalkthroughText();
            _scrollbar.value = 1;
        }
    }
}
