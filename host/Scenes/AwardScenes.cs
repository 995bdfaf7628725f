using System.Collections.Generic;
using game;
using StandIn;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// The awards: the map's awards panel with its medals, the popup that CInGameAwards slides up,
    /// and the owl gallery (PuzzleScene) that the map opens, each with only what its scripts look up.
    /// </summary>
    public static class AwardScenes
    {
        /// <summary>The medals of the panel: profile key and levels.</summary>
        static readonly (string Key, int[] Levels)[] Medals =
        {
            ("ach_stars_1", new[] { 1 }),
            ("ach_stars", new[] { 3, 10, 30 }),
            ("ach_owl", new[] { 1, 5, 15 }),
            ("ach_tir", new[] { 1, 5, 15 }),
            ("ach_levels_suburbs", new[] { 5 }),
            ("ach_exhibition", new[] { 1, 10, 25 }),
            ("ach_people", new[] { 20, 100, 500 }),
            ("ach_road_1", new[] { 10, 50, 200 }),
            ("ach_wreath", new[] { 1, 10, 50 }),
            ("ach_wood", new[] { 50, 500, 5000 }),
            ("ach_food", new[] { 50, 500, 5000 }),
            ("ach_stone", new[] { 50, 500, 5000 }),
            ("ach_gold", new[] { 20, 200, 2000 }),
        };

        const int Owls = 5;

        /// <summary>The medal pictures "Ach/&lt;key&gt;" and the owls "Owl/Owl_N" that play "Click".</summary>
        [Assets]
        public static void Register(BUILDS_TYPE flags)
        {
            foreach (var medal in Medals)
                Engine.RegisterResource("Ach/" + medal.Key, Kit.Sprite(medal.Key));
            var controller = new AnimatorSpec("owl").Trigger("Click");
            var layer = controller.Layer("Base Layer").State("Idle").State("Click", 1f, false);
            layer.Transition("Idle", "Click").When("Click");
            layer.Transition("Click", "Idle").Exit(1f);
            for (int i = 1; i <= Owls; i++)
            {
                var owl = Kit.Go("Owl_" + i);
                owl.Add<Animator>().runtimeAnimatorController = controller;
                Kit.Go("body", owl.transform).Add<SpriteRenderer>().sprite = Kit.Sprite("owl_" + i);
                Engine.RegisterResource("Owl/Owl_" + i, Engine.MakeAsset(owl).GetComponent<Animator>());
            }
        }

        /// <summary>
        /// The map's part: the awards panel (AwardsControl four levels below it; an Award named after
        /// its key with bg, medal and frame Images, a collider and its texts; the bubble), the button
        /// that opens it, the popup, and the gallery's button with its mark while puzzle_attention is set.
        /// </summary>
        public static void Map(CMapScene map, Transform canvas)
        {
            var panel = Kit.Ui("AwardsPanel", canvas).transform;
            Kit.Wire(Kit.Button("Awards", canvas).At(-850, 300).onClick, panel.gameObject, nameof(GameObject.SetActive), true);
            Kit.Wire(Kit.Button("Close", panel).At(400, 300).onClick, panel.gameObject, nameof(GameObject.SetActive), false);
            var awards = panel;
            foreach (var part in new[] { "Window", "Scroll", "Viewport", "Awards" })
                awards = Kit.Ui(part, awards).transform;
            awards.gameObject.Add<AwardsControl>();
            for (int i = 0; i < Medals.Length; i++)
            {
                var award = Kit.Ui(Medals[i].Key, awards);
                award.transform.localPosition = new Vector3(-6 + i % 5 * 3, 3 - i / 5 * 3);
                award.Add<Award>().Set("Levels", new List<int>(Medals[i].Levels));
                award.Add<BoxCollider2D>().size = new Vector2(2, 2);
                foreach (var image in new[] { "bg", "medal", "frame" })
                    Kit.Image(image, award.transform);
                foreach (var text in new[] { "name", "text", "result" })
                    Kit.Text(text, award.transform);
            }
            var bubble = Kit.Image("bubble", awards).gameObject.Add<AwardBubble>();
            bubble.Set("header", Kit.Text("header", bubble.transform)).Set("content", Kit.Text("content", bubble.transform)).Set("result", Kit.Text("result", bubble.transform));
            Popup(canvas);

            var puzzle = Kit.Button("PuzzleScene", canvas).At(-700, 300);
            Kit.Wire(puzzle.onClick, map, nameof(CMapScene.MoveToGame), puzzle);
            var mark = Kit.Image("PuzzleExclamation", puzzle.transform).gameObject.Inactive();
            var activator = puzzle.gameObject.Add<MapObjectActivator>().Set("propertyString", "puzzle_attention");
            Kit.Wire((UnityEvent)Kit.Get(activator, "activateEvent"), mark, nameof(GameObject.SetActive), true);
        }

        /// <summary>
        /// CInGameAwards and the popup it slides up by its height from below the screen when a goal is
        /// reached (icon child 0, name child 2), for every scene that counts award progress.
        /// </summary>
        public static void Popup(Transform canvas)
        {
            Kit.Go("InGameAwards").Add<CInGameAwards>();
            var popup = Kit.Image("AchievmentPanel", canvas).At(0, -590, 400, 100);
            Kit.Image("Icon", popup.transform).At(-150, 0, 80, 80);
            Kit.Text("Title", popup.transform, TextReplaceController.GetTextByKey("NewAward")).At(50, 25, 250, 40);
            Kit.Text("Name", popup.transform).At(50, -25, 250, 40);
        }

        /// <summary>
        /// The owl gallery: an OwlHolder "Owl_N" under partsHolder for each owl, clicked through its
        /// collider, and the way back to the map.
        /// </summary>
        [Scene("PuzzleScene")]
        public static void Puzzle()
        {
            Kit.Camera();
            var parts = Kit.Go("Parts");
            Kit.Go("Puzzle").Add<PuzzleScene>().partsHolder = parts;
            for (int i = 1; i <= Owls; i++)
            {
                var holder = Kit.Go("Owl_" + i, new Vector3(-9 + i * 3, 0), parts.transform);
                var owl = holder.Add<OwlHolder>();
                holder.Add<BoxCollider2D>().size = new Vector2(2, 3);
                Kit.Wire((UnityEvent)Kit.Get(holder.Add<OnMouseEventHolder>(), "OnMouseDownEvent"), owl, nameof(OwlHolder.Click));
            }
            var canvas = Kit.Canvas("Canvas");
            Kit.Button("Back", canvas.transform, canvas.Add<BonusSceneReturn>(), nameof(BonusSceneReturn.MoveToMapScene));
        }
    }
}
