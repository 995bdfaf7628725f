/*
 * Builds the two story cartoon scenes, the level map and empty scenes for three levels, each a
 * static method tagged with the scene names it makes. Map lays out its three level rows through
 * Levels, which puts each button with its road pieces, stars and owl mark under the scroll
 * content. Hover turns pointer enter and exit into calls. Clicks and hovers on the map go to the
 * CMapScene on its canvas, the arrows to the MoveImage beside the ScrollRect.
 */
using System.Collections.Generic;
using game;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The story cartoons, the map of levels and placeholders for the levels the map opens, each
    /// with only what its scripts look up.
    /// </summary>
    public static class MapScenes
    {
        /// <summary>
        /// Both cartoon scenes share this builder: the scene name passed in prefixes every sprite
        /// and string key, so cartoon_2 uses cartoon_2_0 to cartoon_2_2.
        /// </summary>
        [Scene("cartoon_1")]
        [Scene("cartoon_2")]
        public static void Cartoon(string name)
        {
            Kit.Camera();
            var cartoon = Kit.Go("Cartoon").Add<CCartoonScene>();
            cartoon.single_string_time = 6;
            cartoon.strings = new List<string>();
            // Three pictures, each a 1920 by 1080 sprite with a collider of 17.8 by 10 world
            // units; strings gets one key per picture in the same order, so entry i matches
            // picture_i.
            for (int i = 0; i < 3; i++)
            {
                var picture = Kit.Go("picture_" + i, cartoon.transform);
                picture.Add<SpriteRenderer>().sprite = Kit.Sprite(name + "_" + i, 1920, 1080);
                picture.Add<BoxCollider2D>().size = new Vector2(17.8f, 10);
                cartoon.strings.Add(name + "_" + i);
            }
            var canvas = Kit.Canvas("Canvas");
            Kit.Text("Text", canvas.transform).At(0, -350);
            Kit.Button("Next", canvas.transform, cartoon, nameof(CCartoonScene.nextScene)).At(800, -450);
            Kit.Button("Skip", canvas.transform, cartoon, nameof(CCartoonScene.showNextScene)).At(800, 450);
        }

        [Scene("MapScene")]
        public static void Map()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var map = canvas.Add<CMapScene>();
            map.bubble = Kit.Image("bubble", canvas.transform).gameObject.Inactive();
            Kit.Text("Text", map.bubble.transform);

            // The level rows sit under Move, the ScrollRect's content inside Viewport, so
            // scrolling moves every row together.
            var view = Kit.Ui("Map", canvas.transform);
            var scroll = view.Add<ScrollRect>();
            var arrows = view.Add<MoveImage>();
            var move = Kit.Ui("Move", Kit.Ui("Viewport", view.transform).transform).transform;
            scroll.content = (RectTransform)move;

            // Only the standard row gets a LevelZone, made at run time with its achievement name;
            // the extra and collection rows pass null.
            var zone = ScriptableObject.CreateInstance<LevelZone>();
            zone.achivementName = "ach_levels_suburbs";
            // The standard row sits at y 0, the extra row 250 below it and the collection row 250
            // above it.
            Levels(map, move, "StandartLevels", 0, zone, 1, 2, 3, 4, 5);
            Levels(map, move, "ExtraLevels", -250, null, 101, 102);
            var collection = Levels(map, move, "ColectionsLevels", 250, null, 1001, 1002);
            foreach (var level in collection.GetComponentsInChildren<Button>())
                level.interactable = false;
            // The blocker covers the collection's row; the bubble points at it from above.
            Kit.Image("collection_blocker", collection).At(-100, 250, 500, 200);
            Kit.Image("collection_bubble", collection).At(-200, 400);
            // The path is the group name then the button name, as Levels builds them; only level_5
            // gets a CartoonName, cartoon_2.
            move.Find("StandartLevels/level_5").GetComponent<LevelButton>().Set("CartoonName", "cartoon_2");

            var info = Kit.Image("InfoPanel", canvas.transform).At(0, 0, 800, 600).gameObject;
            var panel = info.Add<ScrollPanelMap>();
            Kit.Text("Header", info.transform).At(0, 250);
            Kit.Text("Text", info.transform);
            // Close hides the info panel through its own SetActive(false); map_mill passes its own
            // name to SetText.
            Kit.Wire(Kit.Button("Close", info.transform).At(350, 250).onClick, info, nameof(GameObject.SetActive), false);
            info.Inactive();
            Kit.Button("map_mill", move, panel, nameof(ScrollPanelMap.SetText), "map_mill").At(-500, -125);

            // Two cartoon buttons at x -700 and -550: a click calls SetAfterCartooneScene with
            // MapScene and also MoveToCartoon with the button itself, and hovering passes the
            // button to ShowNamedBubble.
            for (int i = 1; i <= 2; i++)
            {
                var cartoon = Kit.Button("cartoon_" + i, canvas.transform, map, nameof(CMapScene.SetAfterCartooneScene), "MapScene").At(-850 + 150 * i, 450);
                Kit.Wire(cartoon.onClick, map, nameof(CMapScene.MoveToCartoon), cartoon);
                Hover(cartoon.gameObject, map, nameof(CMapScene.ShowNamedBubble), cartoon, map, nameof(CMapScene.HideBubble));
            }
            // The way to the exhibition: MoveToGame loads the scene named as the button.
            var bonus = Kit.Button("Bonus", canvas.transform).At(-800, -450);
            Kit.Wire(bonus.onClick, map, nameof(CMapScene.MoveToGame), bonus);
            Kit.Image("BonusExclamation", bonus.transform);
            var town = Kit.Button("Town", canvas.transform).At(-650, -450);
            Kit.Wire(town.onClick, map, nameof(CMapScene.MoveToGame), town);
            Kit.Button("Play", canvas.transform, map, nameof(CMapScene.PlayLastLevel)).At(800, -450);
            Kit.Button("Menu", canvas.transform, map, nameof(CMapScene.MoveBackToMenu)).At(650, -450);
            Kit.Button("Quit", canvas.transform, map, nameof(CMapScene.Quit)).At(850, 450);
            Kit.Button("Close", Kit.Image("gold_star_buble", canvas.transform).At(400, 450).transform, map, nameof(CMapScene.HideGoldStarBubble));
            // The arrows work on hover, not click: entering calls LeftMove or RightMove, leaving
            // calls StopMove, with no argument either way.
            Hover(Kit.Button("ArrowLeft", canvas.transform).At(-900, 0).gameObject, arrows, nameof(MoveImage.LeftMove), null, arrows, nameof(MoveImage.StopMove));
            Hover(Kit.Button("ArrowRight", canvas.transform).At(900, 0).gameObject, arrows, nameof(MoveImage.RightMove), null, arrows, nameof(MoveImage.StopMove));
            Kit.Image("CollectorsEdition", canvas.transform).At(-850, -300).gameObject.Add<DestroyIf>().Set("NeedBuildType", BUILDS_TYPE.COLLECTION);

            AwardScenes.Map(map, canvas.transform);
        }

        /// <summary>A group of level buttons in a row at height y, with its roads and pointer.</summary>
        static Transform Levels(CMapScene map, Transform move, string name, float y, LevelZone zone, params int[] levels)
        {
            // Each row gets its own road holder and one AnimatorSpec with the Idle and three
            // ApearAfter states, shared by every star in the row.
            var group = Kit.Ui(name, move).transform;
            var road = Kit.Ui("road", group).transform;
            var locked = Kit.Sprite("level_locked");
            var star = new AnimatorSpec("star");
            star.Layer("Base Layer").State("Idle").State("ApearAfter_0").State("ApearAfter_1").State("ApearAfter_2");
            // x starts one step to the left, so with five levels the buttons sit at -200, 0, 200,
            // 400 and 600, and each road piece at x minus 100, from -300 to 500.
            float x = -400;
            foreach (int i in levels)
            {
                // The road to a level runs between it and the level before.
                x += 200;
                // Each gap holds two pieces in the same spot, Road hidden and NotRoad shown.
                Kit.Image($"Road ({i})", road).At(x - 100, y).gameObject.Inactive();
                Kit.Image($"NotRoad ({i})", road).At(x - 100, y);
                var button = Kit.Button("level_" + i, group).At(x, y);
                // The LevelButton gets the locked sprite as DisabledIcon and the row's zone, which
                // is null outside the standard row.
                button.gameObject.Add<LevelButton>().Set("DisabledIcon", locked).zone = zone;
                Kit.Text("Index", button.transform);
                Kit.Image("Open", button.transform).gameObject.Inactive();
                // Three stars, each hidden, with its Animator disabled and driven by the row's
                // star controller.
                for (int j = 1; j <= 3; j++)
                {
                    var animator = Kit.Image("Star_" + j, button.transform).gameObject.Inactive().Add<Animator>();
                    animator.runtimeAnimatorController = star;
                    animator.enabled = false;
                }
                Kit.Image("Owl", button.transform).gameObject.Inactive();
                Hover(button.gameObject, map, nameof(CMapScene.ShowBubble), button, map, nameof(CMapScene.HideBubble));
            }
            // The pointer drawn over the level to play lets the clicks through to it.
            Kit.Image("pointer", group).raycastTarget = false;
            return group;
        }

        /// <summary>An EventTrigger whose pointer enter and exit call the two methods, wired as in the inspector.</summary>
        static void Hover(GameObject go, Object enterTarget, string enter, Object arg, Object exitTarget, string exit)
        {
            // Only the enter call gets the argument; the exit call is wired without one.
            Kit.Trigger(go, EventTriggerType.PointerEnter, enterTarget, enter, arg);
            Kit.Trigger(go, EventTriggerType.PointerExit, exitTarget, exit);
        }

        /// <summary>Empty scenes for the levels the map opens until each level is built.</summary>
        [Scene("level_5")]
        [Scene("level_102")]
        [Scene("level_1002")]
        public static void PlaceholderLevels(string name)
        {
        }
    }
}
