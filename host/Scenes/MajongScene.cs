using System.Collections.Generic;
using game;
using Majong;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The mahjong bonus level: a board of two layers on a grid four chips wide, the clock with its
    /// stars, the result panel and the in-game menu, each with only what its scripts look up.
    /// </summary>
    public static class MajongScene
    {
        /// <summary>
        /// Chip types in row-major order per layer, 0 for an empty cell; layer 1 lies on the middle
        /// four chips of layer 0. The ends of the top row match only across it, so clearing the
        /// rest leaves no open pair and the board is shuffled. The empty cell under layer 0's
        /// bottom row is the spare chip a shuffle switches on when a single chip is left open.
        /// </summary>
        static readonly int[][] Board =
        {
            new[] { 1, 2, 1, 2, 3, 4, 4, 3, 0 },
            new[] { 0, 5, 6, 0, 0, 6, 5, 0 },
        };
        const int Width = 4;

        [Assets]
        public static void Owl(BUILDS_TYPE flags)
        {
            var owl = Kit.Go("owl_1001");
            owl.Add<Animator>();
            Kit.Go("body", owl.transform).Add<SpriteRenderer>().sprite = Kit.Sprite("owl_1001");
            Engine.RegisterResource("Owl/owl_1001", Engine.MakeAsset(owl).GetComponent<Animator>());
        }

        [Scene("level_1001")]
        public static void Level()
        {
            Kit.Camera();
            Kit.Go("LevelConfig").Add<CLevelConfig>();

            var canvas = Kit.Canvas("Canvas");
            var controller = canvas.Add<MajongController>();
            var timer = canvas.Add<MajongTimer>();
            controller.LayerFullWidth = Width;
            controller.Layers = new List<GameObject>();
            var board = Kit.Go("Board");
            for (int layer = 0; layer < Board.Length; layer++)
            {
                var parent = Kit.Go("Layer" + layer, board.transform);
                controller.Layers.Add(parent);
                for (int i = 0; i < Board[layer].Length; i++)
                {
                    var position = new Vector3((i % Width - 1.5f) * 1.2f, (0.5f - i / Width) * 1.6f, -layer);
                    var chip = Chip("Chip" + i, position, parent.transform, Board[layer][i]);
                    if (Board[layer][i] == 0)
                        chip.Inactive();
                }
            }

            var clock = Kit.Ui("Timer", canvas.transform).At(-800, 450);
            timer.TimerImage = Kit.Image("TimerImage", clock.transform);
            timer.Stars = new List<GameObject>();
            for (int i = 1; i <= 3; i++)
                timer.Stars.Add(Kit.Image("star_" + i, clock.transform).gameObject);

            Kit.Button("menu_button", canvas.transform, controller, nameof(MajongController.ShowInGameMenu), true).At(850, 450);
            Kit.Button("shuffle_button", canvas.transform, controller, nameof(MajongController.RearrangeTest)).At(700, 450);

            var menu = Kit.Ui("InGameMenu", canvas.transform).Inactive();
            controller.InGameMenuPanel = menu;
            Kit.Button("resume_button", menu.transform, controller, nameof(MajongController.ShowInGameMenu), false).At(0, 150);
            Kit.Button("restart_button", menu.transform, controller, nameof(MajongController.moveToScene), "Restart");
            Kit.Button("map_button", menu.transform, controller, nameof(MajongController.moveToScene), "MapScene").At(0, -150);

            var result = Kit.Ui("LevelResult", canvas.transform).Inactive();
            result.Add<Panel>();
            controller.LevelResultPanel = result.Add<CLevelResult>();
            var content = Kit.Ui("Content", Kit.Ui("all", result.transform).transform);
            controller.LevelResultPanel.title = Kit.Text("title", content.transform).At(0, 300);
            controller.LevelResultPanel.time_text = Kit.Text("time", content.transform).At(0, 200);
            var medals = Kit.Ui("medals", content.transform).At(0, 100);
            for (int i = 1; i <= 3; i++)
                Kit.Image("medal_" + i, medals.transform).gameObject.Inactive();
            Kit.Image("Owl", Kit.Ui("OwlPaper", content.transform).transform).gameObject.Add<OwlHolder>();
            Kit.Button("continue_button", content.transform, controller, nameof(MajongController.moveToScene), "continue_button").At(-150, -350);
            Kit.Button("restart_button", content.transform, controller, nameof(MajongController.moveToScene), "Restart").At(150, -350);
        }

        /// <summary>A chip of the type: its sprite "chip_N", a collider a little smaller than its cell, a hidden selection frame.</summary>
        static GameObject Chip(string name, Vector3 position, Transform parent, int type)
        {
            var go = Kit.Go(name, position, parent);
            var image = go.Add<SpriteRenderer>();
            image.sprite = Kit.Sprite("chip_" + type, 110, 150);
            go.Add<BoxCollider2D>().size = new Vector2(1.1f, 1.5f);
            var chip = go.Add<MajongChip>();
            chip.ChipImage = image;
            chip.SelectionImage = Kit.Go("SelectionImage", go.transform).Add<SpriteRenderer>();
            chip.SelectionImage.color = new Color(1, 1, 1, 0);
            return go;
        }
    }
}
