/*
 * Builds the extras scenes in code and fills the data some of them read. Register, marked as an
 * asset step, registers 45 screenshot sprites and fills the two static lists. Each scene method,
 * marked with its scene name, makes a canvas and the objects its controllers need, then hands
 * those parts over through fields, by-name Set calls or wired UI events. WalkthroughBook, Music
 * and MusicCe read the lists, so Register must have run before them. Level1 also calls Guide
 * directly and finds its panel by the path Canvas/GuidePanel.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The extras, each a scene with only what its scripts look up: the walkthrough guide in both
    /// versions, the credits, the music panel in both versions, the wallpapers, the artefact choice
    /// and the model viewer. The music and wallpaper panels read assets/music and assets/wallpapers
    /// from the working directory, as the game reads them beside the player.
    /// </summary>
    public static class Extras
    {
        /// <summary>
        /// Filled by Register. WalkthroughBook hands a copy of this list to the GuideController.
        /// </summary>
        static List<WalkthroughItem> walkthroughs;
        /// <summary>
        /// Filled by Register. Music takes the clips and file names, and MusicCe takes a copy of
        /// the list.
        /// </summary>
        static List<MusicTrackItem> tracks;

        /// <summary>
        /// Each name from "1" to "45" gets a 1920x1080 sprite. The guide entries below look up
        /// their screenshots by those same names, so the loop has to come first.
        /// </summary>
        [Assets]
        public static void Register(BUILDS_TYPE flags)
        {
            // The guide's screenshots, one a standard level.
            for (int n = 1; n <= 45; n++)
                Engine.RegisterResource(n.ToString(), Kit.Sprite(n.ToString(), 1920, 1080));
            // Levels 1 and 45 pick the sprites "1" and "45", the first and last names registered.
            // The objective strings are kept exactly as written.
            walkthroughs = new List<WalkthroughItem> { Walkthrough(1, "food|10", "wood|8"), Walkthrough(45, "food|3|20", "house|15") };
            // The clips last 10 and 8 seconds. Their file names also label the save buttons in the
            // music panel.
            tracks = new List<MusicTrackItem> { Track("main_theme", 10), Track("harvest_song", 8) };
        }

        /// <summary>
        /// Creates the item in memory with ScriptableObject.CreateInstance and takes the screenshot
        /// registered under the level's number, so level 45 reads "45". The objectives are copied
        /// into a new list.
        /// </summary>
        static WalkthroughItem Walkthrough(int level, params string[] objectives)
        {
            var item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = level;
            item.LevelScreenshot = Resources.Load<Sprite>(level.ToString());
            item.LevelObjectives = objectives.ToList();
            return item;
        }

        static MusicTrackItem Track(string file, float seconds)
        {
            var item = ScriptableObject.CreateInstance<MusicTrackItem>();
            item.MusicTrack = Kit.Clip(file, seconds);
            item.Filename = file;
            return item;
        }

        [Scene("GuideScene")]
        public static void Guide()
        {
            // Level1 finds this panel as Canvas/GuidePanel, so these two names must stay as they
            // are.
            var panel = Kit.Ui("GuidePanel", Kit.Canvas("Canvas").transform);
            var guide = panel.Add<GuidePanelController>();
            guide.BookClip = Kit.Clip("book", 1);
            Kit.Text("CurentLevel", panel.transform).At(0, 450);
            Kit.Image("ScreenImage", panel.transform);
            var levels = Kit.Ui("Levels", panel.transform).At(-500, 200).transform;
            // Nine level slots are stacked 50 apart, with slot i at y = -50·i, so slot 8 sits at
            // -400. Each click passes its own index, 0 to 8, to SetActivIndexByCurentGroup.
            for (int i = 0; i < 9; i++)
            {
                var slot = Kit.Text("Slot" + i, levels);
                slot.At(0, -50 * i, 400, 40);
                Kit.Wire(slot.gameObject.Add<Button>().onClick, guide, nameof(GuidePanelController.SetActivIndexByCurentGroup), i);
            }
            Kit.Ui("Pointer", levels);
            // Up starts disabled, 60 above the first slot. Down sits at -450, just under slot 8.
            // They pass -1 and +1 to moveGroup.
            Kit.Button("ButtonUP", levels, guide, nameof(GuidePanelController.moveGroup), -1).At(0, 60).interactable = false;
            Kit.Button("ButtonDown", levels, guide, nameof(GuidePanelController.moveGroup), 1).At(0, -450);
            var scroll = Kit.Ui("Scroll", panel.transform).At(400, -250).Add<ScrollRect>();
            scroll.verticalScrollbar = Kit.Ui("Scrollbar", scroll.transform).Add<Scrollbar>();
            // The controller's Strings is the scroll content, and task_body and strategy_body are
            // its two children.
            guide.Strings = Kit.Ui("Strings", scroll.transform).transform;
            Kit.Text("task_body", guide.Strings);
            Kit.Text("strategy_body", guide.Strings);
        }

        [Scene("WalkthroughScene")]
        public static void WalkthroughBook()
        {
            var canvas = Kit.Canvas("Canvas").transform;
            var display = Kit.Ui("Display", canvas).Add<GuideDisplayPanel>();
            display.WalkthroughImage = Kit.Image("Screenshot", display.transform);
            display.WalkthroughText = Kit.Text("Text", display.transform);
            Kit.Ui("Scrollbar", display.transform).Add<Scrollbar>();
            // The guide button is made without a parent and carries a Toggle, a Label text and the
            // GuideButton component. Engine.MakeAsset's result becomes the prefab.
            var button = Kit.Ui("GuideButton");
            button.Add<Toggle>();
            Kit.Text("Label", button.transform);
            var prefab = Engine.MakeAsset(button.Add<GuideButton>());
            var list = Kit.Ui("Levels", canvas);
            list.Add<ToggleGroup>();
            list.Add<VerticalLayoutGroup>();
            // Both fields are set by name. ToList gives the controller its own list rather than
            // the static one.
            list.Add<GuideController>().Set("WalkthroughItems", walkthroughs.ToList()).Set("GuideButtonPrefab", prefab);
        }

        [Scene("CreditsScene")]
        public static void Credits()
        {
            var canvas = Kit.Canvas("Canvas");
            var credits = canvas.Add<CreditsPanel>();
            var roll = Kit.Ui("Roll", canvas.transform).transform;
            credits.HeaderText = Kit.Text("Header", roll);
            credits.HeaderText.rectTransform.sizeDelta = new Vector2(800, 60);
            credits.BodyText = Kit.Text("Body", roll);
            credits.BodyText.rectTransform.sizeDelta = new Vector2(800, 40);
        }

        [Scene("MusicScene")]
        public static void Music()
        {
            var panel = Kit.Ui("MusicPanel", Kit.Canvas("Canvas").transform);
            var music = panel.Add<CMusicPanelController>();
            music.playSprite = Kit.Sprite("play");
            music.stopSprite = Kit.Sprite("stop");
            // The clip array keeps the order of tracks, so clip i belongs to row i below.
            music.AudioClips = tracks.Select(t => t.MusicTrack).ToArray();
            music.SaveText = Kit.Text("SaveText", panel.transform).At(0, -300).gameObject;
            for (int i = 0; i < tracks.Count; i++)
            {
                // Row i sits at y = 200 - 150·i, putting track 0 at 200 and track 1 at 50.
                var row = Kit.Ui("Track" + i, panel.transform).At(0, 200 - 150 * i).transform;
                var play = Kit.Image("track_" + i, row, music.playSprite).At(-200, 0);
                // The clicked object is passed as the argument: the play image to playBottonClick,
                // and below, the save button to copyFile.
                Kit.Wire(play.gameObject.Add<Button>().onClick, music, nameof(CMusicPanelController.playBottonClick), play);
                var save = Kit.Button(tracks[i].Filename, row).At(200, 0);
                Kit.Wire(save.onClick, music, nameof(CMusicPanelController.copyFile), save);
            }
            Kit.Button("Folder", panel.transform, music, nameof(CMusicPanelController.goToFolder)).At(0, -450);
        }

        [Scene("MusicCeScene")]
        public static void MusicCe()
        {
            var canvas = Kit.Canvas("Canvas").transform;
            // The row is a template with Name, a Play toggle and Download. It is built without a
            // parent and becomes MusicTrackPrefab.
            var row = Kit.Ui("MusicTrack");
            Kit.Text("Name", row.transform).At(-300, 0);
            Kit.Image("Play", row.transform).gameObject.Add<Toggle>();
            Kit.Button("Download", row.transform).At(300, 0);
            var list = Kit.Ui("MusicList", canvas);
            list.Add<VerticalLayoutGroup>();
            var music = list.Add<MusicListCe>();
            music.MusicTracks = tracks.ToList();
            music.MusicTrackPrefab = Engine.MakeAsset(row);
            music.SaveText = Kit.Text("SaveText", canvas);
            music.SaveText.enabled = false;
        }

        [Scene("WallpapersScene")]
        public static void Wallpapers()
        {
            var panel = Kit.Ui("Wallpapers", Kit.Canvas("Canvas").transform);
            var root = panel.Add<Panel>();
            var wallpapers = panel.Add<CWallpaperController>();
            // One object serves as both the controller's thumbnail panel and the root Panel's
            // ButtonHolder.
            wallpapers.SmallePicturesPanel = root.ButtonHolder = Kit.Ui("Small", panel.transform);
            wallpapers.small_images = new List<Image>();
            foreach (var name in new[] { "meadow", "river" })
            {
                // Each thumbnail's x comes from the count before it is added, so meadow sits at
                // -300 and river at 300. Its Image is kept in the list and is also what
                // showBigImage receives on click.
                var thumb = Kit.Button(name + "(320x180)", wallpapers.SmallePicturesPanel.transform).At(-300 + 600 * wallpapers.small_images.Count, 100).GetComponent<Image>();
                Kit.Wire(thumb.GetComponent<Button>().onClick, wallpapers, nameof(CWallpaperController.showBigImage), thumb);
                wallpapers.small_images.Add(thumb);
            }
            // The big view starts inactive. Its Panel has the root as Parent and ignores Esc.
            var big = Kit.Ui("Big", panel.transform).Inactive();
            wallpapers.BigPicturePanel = big.Add<Panel>().Set("Parent", root);
            wallpapers.BigPicturePanel.IsIgnoreEsc = true;
            wallpapers.BigPicture = Kit.Image("BigPicture", big.transform).At(0, 100, 1280, 720);
            // x grows by 200 before each button: 1920x1080 at -300, 1280x1024 at -100, then Folder
            // at 100. After 300 more, the save text sits at 400. Each resolution is passed wrapped
            // in parentheses, as "(1920x1080)".
            float x = -500;
            foreach (var resolution in new[] { "1920x1080", "1280x1024" })
                Kit.Button(resolution, big.transform, wallpapers, nameof(CWallpaperController.setPictureResolution), "(" + resolution + ")").At(x += 200, -400);
            wallpapers.setWallPapersButton = Kit.Button("Folder", big.transform, wallpapers, nameof(CWallpaperController.goToFolder)).At(x += 200, -400);
            wallpapers.text = Kit.Text("SaveText", big.transform).At(x += 300, -400);
            Kit.Button("Back", panel.transform, wallpapers, nameof(CWallpaperController.onBackButtonPress)).At(-850, 450);
        }

        [Scene("ArtefactsScene")]
        public static void Artefacts()
        {
            var panel = Kit.Ui("ArtefactsPanel", Kit.Canvas("Canvas").transform);
            var use = panel.Add<СUseArtefactsController>();
            Kit.Text("Header", panel.transform).At(0, 450);
            var artefacts = Kit.Ui("Artefacts", panel.transform);
            // Leaving the whole artefact row calls MouseRealyExit, separately from the exit of
            // each artefact.
            Kit.Trigger(artefacts, EventTriggerType.PointerExit, use, nameof(СUseArtefactsController.MouseRealyExit));
            var checks = Kit.Ui("Checks", panel.transform).transform;
            for (int i = 0; i < 5; i++)
            {
                // Artefact i is named artef1 to artef5 but passes index 0 to 4. It sits at x =
                // -400 + 200·i, from -400 to 400, and its check below shares that x.
                var artefact = Kit.Button("artef" + (i + 1), artefacts.transform, use, nameof(СUseArtefactsController.ButtonPresed), i).At(-400 + 200 * i, 100);
                // nameof only yields the method names. The calls go to the artefacts controller,
                // and the enter call carries the artefact's Image.
                Kit.Trigger(artefact.gameObject, EventTriggerType.PointerEnter, use, nameof(ItemsPanel.OnMouseOverImage), artefact.GetComponent<Image>());
                Kit.Trigger(artefact.gameObject, EventTriggerType.PointerExit, use, nameof(ItemsPanel.OnMouseExitImage));
                Kit.Image("check" + (i + 1), checks).At(-400 + 200 * i, -50);
            }
            // The tip shows above the artefact it is put on.
            var tip = Kit.Ui("Tip", panel.transform).At(0, -250).transform;
            Kit.Text("Name", tip).At(0, 160);
            Kit.Text("Text", tip).At(0, 100);
            Kit.Ui("artef_tutor", panel.transform).Inactive();
            Kit.Button("Close", panel.transform, panel, nameof(GameObject.SetActive), false).At(850, 450);
        }

        [Scene("Model3DScene")]
        public static void Model3D()
        {
            var models = Kit.Go("3D").transform;
            Model("Barn", "barn_wood", models);
            // Roof is parented by finding Barn, so Barn must be made first.
            Model("Roof", "barn_roof", models.Find("Barn"));
            Model("Mill", "mill_stone", models);
            var canvas = Kit.Canvas("Canvas");
            canvas.Add<Helper3D>();
            Kit.Image("Models", canvas.transform).At(0, 400).gameObject.Add<Dropdown>();
            Kit.Text("Text", Kit.Ui("UsingTextures", canvas.transform).transform);
        }

        static void Model(string name, string texture, Transform parent) =>
            Kit.Go(name, parent).Add<PropertyBlockHolder>().Set("_MainTex", Kit.Texture(texture));
    }
}
