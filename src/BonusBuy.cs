/*
 * Represents one bonus in the shop. Clicking an unowned item asks BonusScene to open the buy
 * panel, and the panel's callback records ownership in ProfileManager under _key. Hovering shows
 * the price bubble. The first child Image shows whether the item is owned; the second is dimmed
 * when it cannot be afforded and hidden once the item is owned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using game;

public class BonusBuy : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	int _price = 10;

	[SerializeField]
	Color _dimColor = new Color(0, 0, 0, 0.3f);

	[SerializeField]
	string _key;

	bool isBuy;

    public int Price { get { return isBuy ? 0 : _price; } }

    BonusScene _parent;



	/// <summary>
	/// Must run before any click or hover, since both use _parent. Returns _price for an owned item
	/// and 0 otherwise, so a caller can total the prices of owned items.
	/// </summary>
	public int Inityalyze(BonusScene parent)
	{
		_parent = parent;
		isBuy = ProfileManager.GetProperty(_key) >= 1;

		SetImages(isBuy);

		return isBuy ? _price : 0;
	}


	public void OnPointerClick(PointerEventData eventData)
	{
		if (!isBuy)
		{
			_parent.OpenBuyPanel(_price, _key, OnBuy);
		}
	}
	void OnBuy()
	{
		isBuy = true;
		ProfileManager.SetProperty(_key, 1);
		SetImages(isBuy);
	}

	public void SetBuyImage(int starsCount)
	{
		// images[1] is the second Image in depth-first order, and the object's own Image counts.
		Image[] images = gameObject.GetComponentsInChildren<Image>();

		images[1].color = starsCount < _price ? _dimColor : Color.white;
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        _parent.ShowBubble(transform, _key, isBuy ? 0 : _price);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        
    }

	void SetImages(bool isBuy)
	{
		Image[] images = gameObject.GetComponentsInChildren<Image>();

		images[0].color = isBuy ? Color.white : _dimColor;
		images[1].enabled = !isBuy;
	}
}
