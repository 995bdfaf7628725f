/*
 * Lays out a resource list as a row of icon and number pairs: slots are reused, extra ones are
 * cloned from the last slot, unused ones are hidden, and the row itself is hidden when nothing is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    public class BubbleLine : MonoBehaviour
    {
        List<Image> images = new List<Image>();
        List<Text> texts = new List<Text>();
        [SerializeField]
        private Color brightColor;
        [SerializeField]
        private Color defaultColor;

        void Awake()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// A null list hides the row. The slot pool grows by cloning its last image and text, so it
        /// must already hold at least one pair.
        /// </summary>
        private void FillBubbleLine(ResourceList res, BubbleLineOptions option)
        {
            if (res == null)
            {
                gameObject.SetActive(false);
                return;
            }
            int imagesCount = images.Count;
            int count = 0;
            foreach (var pair in res)
            {
                if (count >= imagesCount)
                {
                    images.Add(Instantiate(images[imagesCount - 1], images[imagesCount - 1].transform.parent));
                    texts.Add(Instantiate(texts[imagesCount - 1], texts[imagesCount - 1].transform.parent));
                    imagesCount++;
                }
                // Zero or negative amounts and resources that IsNeedShow rejects take no slot, so
                // count tracks shown entries only.
                if (pair.Value > 0 && ResourceList.IsNeedShow(pair.Key))
                {
                    texts[count].text = pair.Value.ToString();
                    TextReplaceController.SetTextParametr(texts[count]);
                    images[count].sprite = pair.Key;
                    if (checkOption(option, BubbleLineOptions.CheckResources))
                    {
                        bool enough = CLevelController.Instance.EnoughResource(pair.Key, pair.Value);
                        // With CheckResources set, amounts the level cannot cover are drawn in
                        // brightColor.
                        texts[count].color = enough ? defaultColor : brightColor;
                    }
                    count++;
                }
            }
            for (int i = 0; i < imagesCount; i++)
            {
                bool isShown = i < count;
                images[i].gameObject.SetActive(isShown);
                texts[i].gameObject.SetActive(isShown);
            }
            // Every shown value except the last gets a " /" separator, e.g. "3 /", "5 /", "2".
            for (int i = 0; i < count - 1; i++)
            {
                texts[i].text += " /";
            }
            gameObject.SetActive(count != 0);
        }

        private bool checkOption(BubbleLineOptions option, BubbleLineOptions mask)
        {
            // True only when all bits of mask are set in option.
            return (option & mask) == mask;
        }
    }
}
