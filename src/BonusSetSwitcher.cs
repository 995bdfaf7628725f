/*
 * Manages bonus sets that are shown one at a time and numbered from 1. In collector mode, each
 * fully sold-out set unlocks the next one. Outside collector mode, only the first set is checked,
 * and completing it enables a reward object. ForceSwitchSet cycles through the unlocked sets, and
 * GoToHighestAvalibleSet repeats that cycle until the newest unlocked set is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BonusSetSwitcher : MonoBehaviour
{
    public Transform activateOnCompleteFirstSet;
    [SerializeField] private Transform tutorialArrow;
    
    public List<Transform> switchedSets;
    public List<Transform> buttonsSets;
    
    public Transform switchButtonBlocker;
    
    private int highestAvalibleSet = 1;
    private int currentSet = 1;

    public void TryToSwitchSet()
    {
        if (game.GameController.IsCollectorMode)
        {
            // The loop walks forward and stops at the first set that is not sold out. With three
            // sets, a sold-out first set and an unfinished second set, highestAvalibleSet becomes
            // 2 and the loop stops.
            for (int i = 1; i < switchedSets.Count; i++)
            {
                List<MultipleBonusBuy> currentBonuses =
                    switchedSets[i - 1].GetComponentsInChildren<MultipleBonusBuy>().ToList();

                if (TryToSwitchNextSet(i, currentBonuses))
                {
                    if(switchButtonBlocker) switchButtonBlocker.gameObject.SetActive(false);
                    SetArrowActive(true);
                    activateOnCompleteFirstSet.gameObject.SetActive(true);
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            List<MultipleBonusBuy> currentBonuses =
                switchedSets[0].GetComponentsInChildren<MultipleBonusBuy>().ToList();
            
            for (int i = 0; i < currentBonuses.Count; i++)
            {
                if(!currentBonuses[i].SoldOut())
                    break;
                // Reached only when every earlier bonus was sold out; an empty set never activates
                // the object.
                if(i == currentBonuses.Count - 1)
                    activateOnCompleteFirstSet.gameObject.SetActive(true);
            }
        }
    }

    public void GoToHighestAvalibleSet()
    {
        SetArrowActive(false);
        if (currentSet < highestAvalibleSet)
        {
            ForceSwitchSet();
            GoToHighestAvalibleSet();
        }
    }
    
    public bool IsMoreThanOneSetsAvaliable()
    {
        return (highestAvalibleSet > 1);
    }
    
    private bool TryToSwitchNextSet(int i, List<MultipleBonusBuy> currentBonuses)
    {
        // Returns false once every set is already unlocked.
        if(switchedSets.Count == highestAvalibleSet)
            return false;
        
        for (int j = 0; j < currentBonuses.Count; j++)
        {
            if (!currentBonuses[j].SoldOut())
                return false;
            if (j == currentBonuses.Count - 1)
            {
                // Set i-1 is complete, so set i+1 (1-based) becomes available.
                highestAvalibleSet = i + 1;
                return true;
            }
        }

        return false;
    }

    public void ForceSwitchSet()
    {
        SetArrowActive(false);

        // Wraps back to 1 after the highest unlocked set; locked sets are never shown.
        if (currentSet == highestAvalibleSet)
            currentSet = 1;
        else
            currentSet++;
        
        for (int i = 0; i < switchedSets.Count; i++)
        {
            // buttonsSets needs at least as many entries as switchedSets.
            switchedSets[i].gameObject.SetActive(i == currentSet - 1);
            buttonsSets[i].gameObject.SetActive(i == currentSet - 1);
        }
    }

    private void SetArrowActive(bool active)
    {
        if (tutorialArrow) tutorialArrow.gameObject.SetActive(active);
    }
}
