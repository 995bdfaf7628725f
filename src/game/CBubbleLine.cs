/*
 * Fills one bubble row of icon-and-text pairs, either one slot from a text key or a whole resource
 * list. Awake gathers the child Text and Image components once. The first Text is set aside as the
 * description, and the rest pair with the Images by index. The list overload clones the last pair
 * when it runs out of slots, hides pairs it does not use and hides the whole line when nothing is
 * shown. Both overloads return whether the line ended up active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace game
{
    public class CBubbleLine : MonoBehaviour
    {
        List<Image> Images = new List<Image>();
        List<Text> Texts = new List<Text>();

        GameObject Description;

        [SerializeField]
        private Color DefaultColor = Color.black;

        [SerializeField]
        private Color BrightColor = Color.red;

        private void Awake()
        {
            // The first Text in hierarchy order becomes the description and is removed, so the
            // remaining Texts are indexed from 0 alongside Images.
            Texts.AddRange(GetComponentsInChildren<Text>());
            Description = Texts[0].gameObject;
            Texts.RemoveAt(0);

            Images.AddRange(GetComponentsInChildren<Image>());
        }

        public void HideBubbleLine()
        {
            gameObject.SetActive(false);
        }


        public bool FillBubbleLine(Sprite sprite, string text,
            bool isChangeColor, bool isChoice, int index)
        {

            // Only the key decides visibility here. The slot is still filled, and index must be
            // valid in both Texts and Images.
            gameObject.SetActive(!string.IsNullOrEmpty(text));

            var i = index;
            Texts[i].text = TextReplaceController.GetTextByKey(text);
            TextReplaceController.SetTextParametr(Texts[i]);
            Images[i].sprite = sprite;
            Images[i].gameObject.SetActive(sprite != null);

            return gameObject.activeSelf;
        }

        public bool FillBubbleLine(ResourceList res,
            bool isChangeColor = false, bool isChoice = false)
        {
            if (res == null)
            {
                gameObject.SetActive(false);
                return false;
            }

            // Pairs are counted by the shorter list. Cloning below reads index pairCount - 1, so
            // at least one pair must exist.
            int pairCount = Math.Min(Images.Count, Texts.Count);

            var i = 0;
            foreach (var it in res)
            {
                // i counts only shown entries. Once it reaches the slot count, the last pair is
                // cloned under the same parent; for example, a 4th shown resource with 3 slots
                // makes slot 3.
                if (i >= pairCount)
                {
                    Images.Add(Instantiate(Images[pairCount - 1], Images[pairCount - 1].transform.parent));
                    Texts.Add(Instantiate(Texts[pairCount - 1], Texts[pairCount - 1].transform.parent));
                    pairCount++;
                }
                if (it.Value != 0)
                {
                    if (ResourceList.IsNeedShow(it.Key))
                    {
                        Texts[i].text = Mathf.Abs(it.Value).ToString();
                        TextReplaceController.SetTextParametr(Texts[i]);
                        Images[i].sprite = it.Key;
                        // With isChangeColor the text turns bright when the level lacks the
                        // amount. Otherwise gains use the default colour and costs use the bright
                        // one, while the text always shows the absolute value.
                        if (isChangeColor)
                        {
                            var isFull = CLevelController.Instance.EnoughResource(it.Key, it.Value);
                            Texts[i].color = isFull ? DefaultColor : BrightColor;
                        }
                        else
                            Texts[i].color = it.Value > 0 ? DefaultColor : BrightColor;
                        i++;
                    }
                }
            }

            for (int j = 0; j < pairCount; j++)
            {
                var isActive = j < i;
                Images[j].gameObject.SetActive(isActive);
                Texts[j].gameObject.SetActive(isActive);
            }
            if (isChoice)
            {
                // Marks alternatives by appending a separator to every shown value except the
                // last: three values give "5 /", "2 /", "7".
                for (int j = 0; j < i - 1; j++)
                {
                    Texts[j].text += " /";
                }
            }
            gameObject.SetActive(i != 0);
            return gameObject.activeSelf;

        }
    }
}
