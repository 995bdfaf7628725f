using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The first scenes: the logos, the loading screen and the main menu, each with only what its
    /// scripts look up.
    /// </summary>
    public static class StartScenes
    {
        [Scene("LogoScene")]
        public static void Logo()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var logo = canvas.Add<CLogoScene>();
            logo.mainImage = Kit.Image("Logo", canvas.transform);
        }

        [Scene("LoadingScene")]
        public static void Loading()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("LoadingCanvas");
            var loading = canvas.Add<CLoadingScene>();
            loading.Photo = Kit.Image("Photo", canvas.transform);
            loading.LoadingBackgrounds = new List<Sprite> { Kit.Sprite("loading_back_1", 1920, 1080), Kit.Sprite("loading_back_2", 1920, 1080) };
            loading.progress = Kit.Image("Progress", canvas.transform);
            Kit.Text("PressAnyKey", loading.progress.transform, "PressAnyKey");
            Kit.Image("Line", canvas.transform);
            var caption = Kit.Ui("Caption", canvas.transform);
            loading.Name = Kit.Text("Name", caption.transform);
            loading.QuoteText = Kit.Text("Quote", caption.transform);
        }

        [Scene("MainMenuScene")]
        public static void MainMenu()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var menu = canvas.Add<CMainMenuScene>();
            Kit.Button("Play", canvas.transform, menu, nameof(CMainMenuScene.MoveToMapScene));
            Kit.Button("Quit", canvas.transform, menu, nameof(CMainMenuScene.QuitGame));
        }
    }
}
