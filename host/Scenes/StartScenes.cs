/*
 * Builds the opening scenes: the logo, the loading screen and the main menu. Each is a static
 * method tagged with its scene name that makes a camera and a canvas, adds the scene's script and
 * fills the fields that script reads. In the main menu, the player panel and its create, delete
 * and message panels sit on a second canvas. Each of these is a Panel whose Parent is the panel
 * beneath it, and the players panel sits under the menu's root Panel. Buttons with captions go
 * through Labelled, which looks each caption up by key.
 */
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
            // The two full-screen backgrounds go to the script as a list, in this order.
            loading.LoadingBackgrounds = new List<Sprite> { Kit.Sprite("loading_back_1", 1920, 1080), Kit.Sprite("loading_back_2", 1920, 1080) };
            loading.progress = Kit.Image("Progress", canvas.transform);
            // PressAnyKey is a child of the progress image, so it moves with it and is hidden
            // whenever the image's object is inactive.
            Kit.Text("PressAnyKey", loading.progress.transform, "PressAnyKey");
            Kit.Image("Line", canvas.transform);
            var caption = Kit.Ui("Caption", canvas.transform);
            loading.Name = Kit.Text("Name", caption.transform);
            loading.QuoteText = Kit.Text("Quote", caption.transform);
        }

        /// <summary>
        /// The menu's buttons on the root Panel with the current player's name beside "Change
        /// player", and on a canvas of their own the player panel
        /// (NewPlayerControl) with its create, delete and message panels, each opened over it.
        /// </summary>
        [Scene("MainMenuScene")]
        public static void MainMenu()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var menu = canvas.Add<CMainMenuScene>();
            // This root Panel sits on the menu canvas itself and becomes the Parent of the players
            // panel.
            var menuPanel = canvas.Add<Panel>();
            Labelled("Play", canvas.transform, "MainMenu_Play", menu, nameof(CMainMenuScene.MoveToMapScene)).At(0, 150);
            Labelled("Quit", canvas.transform, "MainMenu_Quit", menu, nameof(CMainMenuScene.QuitGame)).At(0, -150);

            var profiles = Kit.Canvas("ProfileCanvas").transform;
            var players = Kit.Ui("Players", profiles);
            var playersPanel = players.Add<Panel>().Set("Parent", menuPanel);
            var control = players.Add<NewPlayerControl>();
            // Change player opens the players panel and also calls
            // SetActivModeButttonsCurentDifficulty; the current name is shown in PlayerName beside
            // it at x 300.
            var player = Labelled("Player", canvas.transform, "MainMenu_ChangePlayer", playersPanel, nameof(Panel.Open));
            Kit.Wire(player.onClick, control, nameof(NewPlayerControl.SetActivModeButttonsCurentDifficulty));
            control.playerNameOnButton = Kit.Text("PlayerName", canvas.transform).At(300, 0);

            Kit.Text("Title", players.transform, TextReplaceController.GetTextByKey("Profile_Title")).At(0, 400);
            var all = Kit.Ui("all", players.transform).transform;
            control.textFields = new List<Text>();
            // Five profile slots, stacked from y 300 down in steps of 80 to -20. Each has its
            // background image turned off, passes itself to ButtonClick and adds its text to
            // textFields in slot order.
            for (int i = 0; i < 5; i++)
            {
                var slot = Kit.Button("Button (" + i + ")", all).At(0, 300 - 80 * i);
                slot.GetComponent<Image>().enabled = false;
                Kit.Wire(slot.onClick, control, nameof(NewPlayerControl.ButtonClick), slot);
                control.textFields.Add(Kit.Text("Text", slot.transform));
            }
            Labelled("Create_button", Kit.Ui("Buttons", all).At(0, -120).transform, "Profile_Create", control, nameof(NewPlayerControl.ActivateCreatePanel), true);
            var buttons = Kit.Ui("Buttons", players.transform).At(0, -420).transform;
            // Delete is built without a call because the delete panel it opens doesn't exist yet;
            // it is wired to that panel's Open further down.
            var delete = Labelled("Delete_button", buttons, "Profile_Delete").At(-150, 0);
            Labelled("Select_button", buttons, "Ok", control, nameof(NewPlayerControl.SelectActivePlayer), true).At(150, 0);
            Labelled("Close_button", buttons, "Profile_Close", control, nameof(NewPlayerControl.ClosePanel)).At(450, 0);

            var modes = Kit.Ui("Difficulty", players.transform).At(0, -270);
            var group = modes.Add<ToggleGroup>();
            control.modeButtons = new List<Toggle>();
            // One toggle per difficulty, named and captioned after DIFFICULTY_NAMES cast from 0, 1
            // and 2, at x -300, 0 and 300 in one ToggleGroup. Each passes its own index to
            // ReSetDifficulty on any value change, and modeButtons keeps them in index order.
            for (int i = 0; i < 3; i++)
            {
                var toggle = Kit.Ui(((DIFFICULTY_NAMES)i).ToString(), modes.transform).At(-300 + 300 * i, 0).Add<Toggle>();
                Kit.Text("Label", toggle.transform, TextReplaceController.GetTextByKey("Difficulty_" + (DIFFICULTY_NAMES)i));
                toggle.group = group;
                Kit.Wire(toggle.onValueChanged, control, nameof(NewPlayerControl.ReSetDifficulty), i);
                control.modeButtons.Add(toggle);
            }

            // Each sub-panel takes the players panel as Parent and is made inactive once it is
            // built.
            var create = Kit.Ui("CreatePanel", profiles);
            control.createPanel = create.Add<Panel>().Set("Parent", playersPanel);
            Kit.Text("Title", create.transform, TextReplaceController.GetTextByKey("Profile_EnterName")).At(0, 100);
            var input = Kit.Ui("InputField", create.transform);
            input.Add<Image>();
            control.inputField = input.Add<InputField>();
            // Every edit of the name calls OnTextChange; OK creates the player, and Cancel calls
            // ActivateCreatePanel with false.
            Kit.Wire(control.inputField.onValueChanged, control, nameof(NewPlayerControl.OnTextChange));
            control.createPanelOkButton = Labelled("OK", create.transform, "Ok", control, nameof(NewPlayerControl.CreateNewPlayer)).At(-150, -150);
            control.createPanelCanselButton = Labelled("Cancel", create.transform, "Profile_Cancel", control, nameof(NewPlayerControl.ActivateCreatePanel), false).At(150, -150);
            create.Inactive();

            var deletion = Kit.Ui("DeletePanel", profiles);
            control.deletePanel = deletion.Add<Panel>().Set("Parent", playersPanel);
            Kit.Wire(delete.onClick, control.deletePanel, nameof(Panel.Open));
            Kit.Text("Title", deletion.transform, TextReplaceController.GetTextByKey("Profile_DeleteQuestion")).At(0, 100);
            // Yes carries two calls, closing the delete panel and deleting the active player,
            // while No only closes it.
            var yes = Labelled("Yes", deletion.transform, "Profile_Yes", control.deletePanel, nameof(Panel.Close)).At(-150, -150);
            Kit.Wire(yes.onClick, control, nameof(NewPlayerControl.DeleteActivePlayer));
            Labelled("No", deletion.transform, "Profile_No", control.deletePanel, nameof(Panel.Close)).At(150, -150);
            deletion.Inactive();

            var message = Kit.Ui("MessagePanel", profiles);
            control.mesagePanel = message.Add<Panel>().Set("Parent", playersPanel);
            control.messageField = Kit.Text("Text", message.transform).At(0, 100);
            // OK on the message both closes it and calls ActivateCreatePanelIfNeeded.
            var ok = Labelled("OK", message.transform, "Ok", control.mesagePanel, nameof(Panel.Close)).At(0, -150);
            Kit.Wire(ok.onClick, control, nameof(NewPlayerControl.ActivateCreatePanelIfNeeded));
            message.Inactive();
        }

        /// <summary>A button with its caption, the text of the key, in a child "Text".</summary>
        static Button Labelled(string name, Transform parent, string key, Object target = null, string method = null, object arg = null)
        {
            // With no target or method the button comes back with no call, as Delete does; the
            // caption is looked up from the key once, while the scene is built.
            var button = Kit.Button(name, parent, target, method, arg);
            Kit.Text("Text", button.transform, TextReplaceController.GetTextByKey(key));
            return button;
        }
    }
}
