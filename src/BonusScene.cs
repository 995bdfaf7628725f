/*
 * Drives a star-spending bonus shop. Start adds up the medals earned on two level ranges and
 * subtracts what every MultipleBonusBuy and BonusBuy child reports as already spent. It then
 * pushes the remaining balance to each buy button so the button can tint itself, and stores
 * progress in the profile. Buttons call OpenBuyPanel, and a confirmed purchase flows back through
 * SubStars and OnChange. OnChange refreshes the label, the set switcher, the achievement counter
 * and the stored star target.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using game;

public class BonusScene : MonoBehaviour
{
    [SerializeField]
    private Text _starsCountText;

    private BonusBuyPanel _bonusBuyPanel;
    private BonusBuyBubble _bonusBuyBubble;
    private BonusSetSwitcher _bonusSetSwitcher;
    
    private int _allStarsCount;
    private int _starsCount;
    private int _achCount;
    
    // Use this for initialization
    void Start()
    {
        _bonusBuyPanel = GetComponentInChildren<BonusBuyPanel>(true);
        _bonusBuyBubble = GetComponentInChildren<BonusBuyBubble>(true);
        _bonusSetSwitcher = GetComponent<BonusSetSwitcher>();
        
        // GetStarsCount(45) covers levels 45 down to 1, and GetStarsCount(1015) covers levels 1015
        // down to 1001.
        _allStarsCount = GetStarsCount(45);
        _allStarsCount += GetStarsCount(1015);
        
        _starsCount = _allStarsCount;
        
        int achCount = 0;
        foreach (MultipleBonusBuy bonusBuy in GetComponentsInChildren<MultipleBonusBuy>(true))
        {
            // Inityalyze loads each button's bought count from the profile, so these calls must
            // come before SetStars.
            int price = bonusBuy.Inityalyze(this);
            if(price > 0)
                achCount++;
            _starsCount -= price;
        }
        foreach (BonusBuy bonusBuy in GetComponentsInChildren<BonusBuy>(true))
            _starsCount -= bonusBuy.Inityalyze(this);
        
        RecalculateAchivements();

        ProfileManager.SaveProfile();
        
        SetStars(_starsCount);
        
        OnChange();

        if (!_bonusSetSwitcher) return;
        _bonusSetSwitcher.TryToSwitchSet();
        _bonusSetSwitcher.GoToHighestAvalibleSet();
    }
    
    public void RecalculateAchivements()
    {
        int achCount = 0;
        foreach (MultipleBonusBuy bonusBuy in GetComponentsInChildren<MultipleBonusBuy>(true))
        {
            if (bonusBuy.isBuy > 0)
                achCount += bonusBuy.isBuy;
        }

        // The achievement count only ever rises; an equal or lower total is ignored.
        if (achCount <= _achCount) return;
        _achCount = achCount;
        ChangeAchivment("ach_exhibition", achCount);
    }
    
    private void SetStars(int count)
    {
        _starsCount = count;
        foreach (MultipleBonusBuy bonusBuy in GetComponentsInChildren<MultipleBonusBuy>(true))
        {
            bonusBuy.SetBuyImage(_starsCount);
        }
        foreach (BonusBuy bonusBuy in GetComponentsInChildren<BonusBuy>(true))
            bonusBuy.SetBuyImage(_starsCount);
    }

    private void SubStars(int count)
    {
        _starsCount -= count;
        SetStars(_starsCount);
        OnChange();
    }

    private void OnChange()
    {
        // Stars already spent. Adding the cheapest next price gives the total number of stars
        // needed for the next purchase.
        int boughStarsCount = _allStarsCount - _starsCount;
        
        if(_bonusSetSwitcher)
            _bonusSetSwitcher.TryToSwitchSet();

        ProfileManager.SetProperty("BonusNeedStarCount", GetMinPrice() + boughStarsCount);
        _starsCountText.text = _starsCount.ToString();
        
        RecalculateAchivements();
    }

    private int GetMinPrice()
    {
        int minPrice = 1024;

        // Hidden sets are searched only once more than one set is unlocked.
        bool includeInactive = _bonusSetSwitcher && _bonusSetSwitcher.IsMoreThanOneSetsAvaliable();
        foreach (MultipleBonusBuy bonusBuy in GetComponentsInChildren<MultipleBonusBuy>(includeInactive).ToList())
        {
            int currentPrice = bonusBuy.GetCurrentPrice();
            // Sold-out buttons report 1024, which fails the < check, so 1024 is returned when
            // nothing is left to buy.
            if (currentPrice > 0 && currentPrice < minPrice)
                minPrice = currentPrice;
        }

        return minPrice;
    }

    private int GetStarsCount(int maxLevel)
    {
        int result = 0;
        // Integer division rounds down to the hundred: 1015 gives 1000, so levels 1001 to 1015 are
        // summed, and negative medals count as 0.
        int minLevel = maxLevel/100*100;
        
        for (int i = maxLevel; i > minLevel; i --)
        {
            result += Mathf.Max(0, ProfileManager.GetLevelMedal(i));
        }

        return result;
    }
    
    public void OpenBuyPanel(int price, string key, System.Action onBuy)
    {
        // An unaffordable click does nothing, and the panel never opens.
        if(price > _starsCount) return;
        _bonusBuyPanel.Open(price, key, () =>
        {
            onBuy(); 
            SubStars(price);
        });
    }
    
    public void ShowBubble(Transform target, string key, int price)
    {
        _bonusBuyBubble.Show(target, key, price);
    }

    public void HideBubble()
    {
        _bonusBuyBubble.Hide();
    }
    
    private void ChangeAchivment(string achName, int count)
    {
        // The profile is written, and the award checked, only when the new count is higher than
        // the stored one.
        if (count - ProfileManager.GetProperty(achName) <= 0) return;
        ProfileManager.SetProperty(achName, count);
        CInGameAwards.Instance.CheckAchievment(achName);		
    }
}
