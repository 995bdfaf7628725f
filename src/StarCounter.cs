/*
 * In Awake, sums the medals from three level ranges and writes the total into the first start
 * resource of this object's CLevelConfig.
 */
using System.Linq;
using game;
using UnityEngine;

public class StarCounter : MonoBehaviour
{
    private void Awake()
    {
        int starsCount = GetStarsCount(50);
        // minLevel is 100 here, so levels 105 down to 101 are counted, and negative medals count
        // as 0.
        starsCount += GetStarsCount(105);
        starsCount += GetStarsCount(1010);
        
        CLevelConfig config = GetComponent<CLevelConfig>();
        Sprite sprite =config.start_resorce.GetFirstResource();
        config.start_resorce[sprite] = starsCount;
    }
    
    private int GetStarsCount(int maxLevel)
    {
        int result = 0;
        int minLevel = maxLevel/100*100;
        
        for (int i = maxLevel; i > minLevel; i --)
        {
            result += Mathf.Max(0, ProfileManager.GetLevelMedal(i));
        }

        return result;
    }
}
