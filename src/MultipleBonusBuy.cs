/*
 * A tiered upgrade button in the bonus shop. isBuy is the number of tiers bought and is kept in
 * the profile under _key. Tier i is shown once bought and costs _price[i]. The button reports its
 * spent total to BonusScene, tints itself by affordability, and hides itself once sold out. Clicks
 * open the parent's buy panel, and a confirmed buy runs OnBuy.
 */
using System;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class MultipleBonusBuy : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private string _key;
    
    [SerializeField]
    private List<int> _price = new List<int>();
    
    [SerializeField]
    private List<Transform> upgradesList;
    
    private Color _inactiveColor = new Color(1f,1f,1f,0.5f);
    private bool initialized;

    public int isBuy;
    
    private BonusScene _parent;
    
    private void OnEnable()
    {
        // After the first initialization, re-reading the state each time the button is enabled
        // (for example when its set is shown) keeps it current.
        if(_parent) Inityalyze(_parent);
    }
    
    public int Inityalyze(BonusScene parent)
    {
        _parent = parent;
        
        isBuy = ProfileManager.GetProperty(_key);

        SetBonuses(isBuy);
        
        return CalculateCost();
    }
    
    private int CalculateCost()
    {
        int cost = 0;
        // Sums the bought tiers: prices [3,5,8] with isBuy 2 give 8.
        for (int i = 0; i < isBuy; i++)
        {
            cost += _price[i];
        }

        return cost;
    }
    
    private void GetBonusObjects()
    {
        upgradesList.RemoveAt(0);
        Debug.Log(upgradesList.Count);
    }

    public bool SoldOut()
    {
        if(isBuy == upgradesList.Count)
            return true;
        return false;
    }
    
    public void SetBuyImage(int starsCount)
    {
        Image image = gameObject.GetComponent<Image>();
        // Once every priced tier is bought, the tint is left unchanged.
        if (isBuy == _price.Count) return;
        
        image.color = starsCount >= _price[isBuy] ? Color.white : _inactiveColor;
    }
    
    private void SetBonuses(int isBuy)
    {
        for (int i = 0; i < upgradesList.Count; i++)
        {
            upgradesList[i].gameObject.SetActive(i < isBuy);

            // Bought upgrades jump to their Done animation on load. OnBuy sets initialized so the
            // tier just bought does not get this trigger.
            if (!initialized && i < isBuy)
            {
                List<Animator> upgradeAnimations = upgradesList[i].GetComponentsInChildren<Animator>().ToList();
                if(upgradeAnimations.Count > 0)
                    upgradeAnimations.ForEach(a => a.SetTrigger("Done"));
            }
        }
        
        if (isBuy == upgradesList.Count)
        {
            Image image = GetComponent<Image>();
            image.color = Color.clear;
            // Turning off raycasts stops sold-out buttons from receiving clicks and hover events.
            image.raycastTarget = false;
        }
    }

    public int GetCurrentPrice()
    {
        if (_price.Count == isBuy)
            return 1024;
        return _price[isBuy];
    }

    private void OnBuy()
    {
        ++isBuy;
        ProfileManager.SetProperty(_key, isBuy);
        initialized = true;
        SetBonuses(isBuy);
        initialized = false;
        _parent.HideBubble();
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if(isBuy < upgradesList.Count)
            _parent.OpenBuyPanel(_price[isBuy], "Upgrade_Description", OnBuy);
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // A price of 0 is passed when no tier is left.
        _parent.ShowBubble(transform, _key, isBuy == upgradesList.Count ? 0: _price[isBuy]);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
