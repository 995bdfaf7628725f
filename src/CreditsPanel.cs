/*
 * Builds an endless credits roll from every localized text whose key starts with "authors_". Each
 * entry becomes a copy of either the header or the body Text template, placed under the templates'
 * shared parent. The templates are then hidden, so only the copies show. Start fills the roll and
 * places it, and Update then moves it upward forever, wrapping it back below the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour
{
    private static string KeyStart = "authors_";
    public Text HeaderText;
    public Text BodyText;
    public float HeaderSpacing;
    public float BodySpacing;

    // logical
    private float fullUp;
    private RectTransform textParent;

    IEnumerator Start()
    {
        HeaderSpacing += HeaderText.rectTransform.sizeDelta.y;
        BodySpacing += BodyText.rectTransform.sizeDelta.y;

        textParent = HeaderText.transform.parent.GetComponent<RectTransform>();

        var dict = TextReplaceController.GetPairsContains(KeyStart);

        foreach (var kvp in dict)
        {
            // headers = upper first letter
            bool isHead = IsHead(kvp.Key);
            // An empty body line goes before each header as a gap, so sections stay apart.
            if (isHead)
            {
                // add string spacing between header and body
                GameObject.Instantiate(BodyText, textParent).text = "";
            }

            GameObject.Instantiate<Text>(isHead ? HeaderText : BodyText, textParent).text = kvp.Value;
        }

        HeaderText.gameObject.SetActive(false);
        BodyText.gameObject.SetActive(false);

        // Waiting one frame lets layout size the new children before the starting position is set.
        yield return null;

        textParent.anchoredPosition = new Vector2(0, 6000);
    }

    /// <summary>
    /// A key counts as a header when the character right after the prefix is uppercase. For
    /// example, "authors_Music" is a header and "authors_music" is a body line.
    /// </summary>
    private bool IsHead(string key) => Char.IsUpper(key[KeyStart.Length]);

    private void Update()
    {
        // The wrap point is half the content height plus 600. For a height of 3000 that is 1800:
        // past y 1800 the roll jumps to -1800 and keeps rising at 100 units per second.
        var newUp = (textParent.sizeDelta.y + 600) / 2f;
        if (textParent.anchoredPosition.y > newUp)
            textParent.anchoredPosition = new Vector2(0, -newUp);

        textParent.anchoredPosition += new Vector2(0, Time.deltaTime * 100);
    }
}
