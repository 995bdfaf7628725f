/*
 * Shows this panel and fills its "Header" and "Text" children with the localized strings for the
 * key plus "_name" and "_text".
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class ScrollPanelMap : MonoBehaviour
{

    public void SetText(string key)
    {
        gameObject.SetActive(true);
        var name = transform.Find("Header").GetComponent<Text>();
        var text = transform.Find("Text").GetComponent<Text>();

        name.text = TextReplaceController.GetTextByKey(key + "_name");
        text.text = TextReplaceController.GetTextByKey(key + "_text");
    }
}
