/*
 * Creates one guide button per serialized walkthrough item as children of this object. All the
 * buttons share this object's ToggleGroup, so only one is on at a time. Before that, the current
 * level number is raised to at least 1.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

public class GuideController : MonoBehaviour
{
    [SerializeField]
    private List<WalkthroughItem> WalkthroughItems = new List<WalkthroughItem>();

    [SerializeField]
    private GuideButton GuideButtonPrefab;

    private void Start()
    {
        var tg = GetComponent<ToggleGroup>();

        if (GameController.CurrentLevelNumber <= 0)
            GameController.CurrentLevelNumber = 1;
        foreach (var wi in WalkthroughItems)
        {
            var inst = Instantiate(GuideButtonPrefab, transform);
            inst.Instantiate(wi, tg);
        }
    }
}
