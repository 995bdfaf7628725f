/*
 * Tooltip showing a bonus's localized description and price at the hovered item. The star icon is
 * hidden for a price of zero, and Hide moves the tooltip to (2000, 2000) rather than deactivating
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

using game;

public class BonusBuyBubble : MonoBehaviour
{

    [SerializeField]
    Text _price;

    [SerializeField]
    Text _description;

    [SerializeField]
    GameObject _starPrice;

    public void Show(Transform target, string key, int price)
    {
        _price.text = price.ToString();
        _starPrice.SetActive(price > 0);

        _description.text = TextReplaceController.GetText(key);

        transform.position = target.position;
    }

    public void Hide()
    {
        transform.position = new Vector3(2000, 2000, 0);
    }
}
