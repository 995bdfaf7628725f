/*
 * Purchase dialog: Open shows the price and description and stores the callback; Buy runs the
 * callback and then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using game;

public class BonusBuyPanel : Panel
{
	[SerializeField]
	Text _price;

    [SerializeField]
    Text _description;

    Action _buyAction;

	public void Open(int price, string key, Action buyAction)
    {
		Open();
        _price.text = price.ToString();
        _description.text = TextReplaceController.GetText(key);

		_buyAction = buyAction;
    }


	public void Buy()
	{
		// If no callback is stored, Buy only closes the panel.
		_buyAction?.Invoke();
		Close();
	}
}
