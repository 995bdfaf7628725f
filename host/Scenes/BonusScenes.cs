using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the stars buy. The exhibition: two sets of upgrade slots, the single items (the
    /// fountain and the artefacts), the buy panel and the price bubble, the set switch and the way
    /// back to the map. The Town: level 0, run as a level,
    /// whose buildings are upgraded with the stars earned.
    /// </summary>
    public static class BonusScenes
    {
        /// <summary>Slot keys (profile and text keys) with their prices, per set.</summary>
        static readonly (string Key, int[] Prices)[][] Sets =
        {
            new[] { ("Exhibition_Carousel", new[] { 2, 3 }), ("Exhibition_Balloon", new[] { 4 }) },
            new[] { ("Exhibition_Locomotive", new[] { 5, 5 }) },
        };

        /// <summary>The first set's single items (profile and text keys) with their prices; artef1.. are the artefacts the artefacts panel shows.</summary>
        static readonly (string Key, int Price)[] Singles =
        {
            ("Exhibition_Fountain", 3), ("artef1", 2), ("artef2", 2), ("artef3", 3), ("artef4", 3), ("artef5", 4),
        };

        [Scene("Bonus")]
        public static void Bonus()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var root = canvas.Add<Panel>();
            var scene = canvas.Add<BonusScene>();
            var switcher = canvas.Add<BonusSetSwitcher>();
            scene.Set("_starsCountText", Kit.Text("Stars", canvas.transform).At(800, 450));

            switcher.switchedSets = new List<Transform>();
            foreach (var set in Sets)
            {
                var parent = Kit.Ui("Set_" + (switcher.switchedSets.Count + 1), canvas.transform);
                foreach (var (key, prices) in set)
                    Slot(parent.transform, key, prices);
                if (switcher.switchedSets.Count == 0)
                    for (int i = 0; i < Singles.Length; i++)
                    {
                        // A single item: its own image (owned or not) and a second one, dimmed while unaffordable.
                        var (key, price) = Singles[i];
                        var single = Kit.Image(key, parent.transform).At(200 + 200 * (i % 3), 100 - 200 * (i / 3)).gameObject.Add<BonusBuy>().Set("_key", key).Set("_price", price);
                        Kit.Image("Price", single.transform);
                    }
                parent.SetActive(switcher.switchedSets.Count == 0);
                switcher.switchedSets.Add(parent.transform);
            }
            // The switch to the next set; each set has its own face on it.
            var collection = Kit.Button("Collection", canvas.transform, switcher, nameof(BonusSetSwitcher.ForceSwitchSet)).At(800, -300);
            switcher.buttonsSets = switcher.switchedSets.Select(s => Kit.Image(s.name, collection.transform).transform).ToList();
            switcher.buttonsSets[1].gameObject.SetActive(false);
            switcher.Set("tutorialArrow", Kit.Image("Arrow", collection.transform).gameObject.Inactive().transform);
            switcher.switchButtonBlocker = Kit.Image("Blocker", collection.transform).transform;
            switcher.activateOnCompleteFirstSet = Kit.Image("FirstSetComplete", canvas.transform).At(0, 400).gameObject.Inactive().transform;

            // The bubble shows above the item it is put on.
            var bubble = Kit.Image("Bubble", canvas.transform).gameObject.Add<BonusBuyBubble>();
            ((RectTransform)bubble.transform).pivot = new Vector2(0.5f, -0.6f);
            bubble.Set("_description", Kit.Text("Description", bubble.transform).At(0, 130));
            bubble.Set("_starPrice", Kit.Image("Star", bubble.transform).At(-60, 90).gameObject);
            bubble.Set("_price", Kit.Text("Price", bubble.transform).At(60, 90));
            bubble.transform.position = new Vector3(2000, 2000, 0);

            var panel = Kit.Image("BuyPanel", canvas.transform).At(0, 0, 600, 400).gameObject.Add<BonusBuyPanel>().Set("Parent", root);
            panel.Set("_description", Kit.Text("Description", panel.transform).At(0, 100));
            panel.Set("_price", Kit.Text("Price", panel.transform));
            Kit.Text("Text", Kit.Button("Buy", panel.transform, panel, nameof(BonusBuyPanel.Buy)).At(-150, -130).transform, TextReplaceController.GetTextByKey("Bonus_Buy"));
            Kit.Text("Text", Kit.Button("Cancel", panel.transform, panel, nameof(Panel.Close)).At(150, -130).transform, TextReplaceController.GetTextByKey("Profile_Cancel"));
            panel.gameObject.Inactive();

            Kit.Button("Return", canvas.transform, canvas.Add<BonusSceneReturn>(), nameof(BonusSceneReturn.MoveToMapScene)).At(-850, 450);
            AwardScenes.Popup(canvas.transform);
        }

        /// <summary>
        /// The Town: the stars earned are its one resource (StarCounter), and each building, open
        /// once its level has a medal, takes four upgrades, the fourth only in the collection.
        /// </summary>
        [Scene("Town")]
        public static void Town()
        {
            var star = Kit.Sprite("star");
            // StarCounter puts the stars earned in place of the first start resource.
            var (config, _) = LevelKit.Common(LevelKit.Res(star, 1), new CObective[0]);
            config.gameObject.Add<StarCounter>();
            LevelKit.Waypoints(new[] { new Vector3(-6, -3), new Vector3(-3, -3), new Vector3(0, -3), new Vector3(3, -3) }, 0, 1, 1, 2, 2, 3);
            LevelKit.Home(new Vector3(-6.5f, -3.5f), new Vector3(-6, -3), 1);
            foreach (var (name, level, x) in new[] { ("church", 0, -3), ("school", 1, 0), ("bank", 2, 3) })
            {
                var states = Enumerable.Range(1, 4).Select(i => LevelKit.State("upgrade_" + i, LevelKit.Res(star, i), LevelKit.Res(), 2)).ToArray();
                var building = LevelKit.Building(name, new Vector3(x, -1), -1, states).gameObject.Add<TownUpgradeController>();
                building.Set("blockLevel", level).Set("upgradeKey", "Town_" + name);
            }
        }

        /// <summary>A slot (its Image takes the clicks) and below it the stand showing one object per level bought, in the set's next place.</summary>
        static void Slot(Transform set, string key, int[] prices)
        {
            float x = -600 + 200 * set.childCount;
            var slot = Kit.Image(key, set).At(x, 100).gameObject.Add<MultipleBonusBuy>();
            slot.Set("_key", key).Set("_price", prices.ToList());
            var stand = Kit.Ui(key + "_stand", set).At(x, -100).transform;
            slot.Set("upgradesList", prices.Select((p, i) => Kit.Image("Upgrade_" + (i + 1), stand).transform).ToList());
        }
    }
}
