/*
 * Each test works through one Play, started in the constructor once HOME and the working directory
 * point at the test's own folders; Dispose restores HOME, PATH and the directory, then deletes the
 * temporary folder. Saved tracks and wallpapers are checked as files under Documents, artefact
 * choices as profile properties, and folder opening through a script put first on PATH. The
 * artefact tests share Profile, which writes a profile and loads the artefacts scene, and Marked,
 * which reads the check marks back as digits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using game;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The guide, credits, music, wallpapers, artefacts and the model viewer. Each test has HOME (so the
    /// Documents folder the panels save to) in a temporary folder, and works from the repository root,
    /// where the game finds assets/music and assets/wallpapers as it finds them beside the player.
    /// </summary>
    public class ExtrasTests : IDisposable
    {
        /// <summary>
        /// A new folder per test instance, so runs do not see each other's files.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "extras-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved for Dispose; PATH is changed only by the folder-opening theory.
        /// </summary>
        readonly string oldHome = Environment.GetEnvironmentVariable("HOME"), oldPath = Environment.GetEnvironmentVariable("PATH");
        readonly string oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// Field initializers run before the constructor body, so the Play exists before HOME is
        /// changed but is started only afterwards.
        /// </summary>
        readonly Play play = new Play();

        public ExtrasTests()
        {
            // Creating Documents also creates home, which Dispose deletes recursively.
            Directory.CreateDirectory(Documents);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.CurrentDirectory = Root;
            play.Do("start");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Environment.SetEnvironmentVariable("PATH", oldPath);
            play.Dispose();
            // The recursive delete removes Documents, the bin script and any textures folder a
            // test made.
            Directory.Delete(home, true);
        }

        string Documents => Path.Combine(home, "Documents");

        static string Root
        {
            get
            {
                var dir = AppContext.BaseDirectory;
                // Walks up from the test binaries to the folder holding Program.sln; at the file
                // system root GetDirectoryName returns null and Path.Combine then throws, so a
                // missing solution file ends the loop with an exception.
                while (!File.Exists(Path.Combine(dir, "Program.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        string Text(string path) => play.Find(path).GetComponent<Text>().text;

        const string Guide = "/Canvas/GuidePanel/";

        [Fact]
        public void TheGuideListsLevelsInPagesAndShowsTheChosenOne()
        {
            // Slot1 of the first page is level 2, so slots count from level 1.
            play.Do("load GuideScene", "wait 1.5", "click " + Guide + "Levels/Slot1");
            Assert.Equal("Level 2", Text(Guide + "CurentLevel"));
            Assert.Equal("ScreenImage active sprite=2 fill=1.00", play.Show(Guide + "ScreenImage"));
            Assert.Equal("Repair the bridge and gather wood.", Text(Guide + "Scroll/Strings/task_body"));
            // The chosen slot turns cyan and the others stay black.
            Assert.Equal(Color.cyan, play.Find(Guide + "Levels/Slot1").GetComponent<Text>().color);
            Assert.Equal(Color.black, play.Find(Guide + "Levels/Slot0").GetComponent<Text>().color);

            // One ButtonDown turns a page of nine slots, so Slot0 now shows level 10 and ButtonUP
            // becomes usable.
            play.Do("click " + Guide + "Levels/ButtonDown", "click " + Guide + "Levels/Slot0");
            Assert.Equal("Level 10", Text(Guide + "CurentLevel"));
            Assert.Equal("Keep one worker on the sawmill all the time.", Text(Guide + "Scroll/Strings/strategy_body"));
            Assert.DoesNotContain("disabled", play.Show(Guide + "Levels/ButtonUP"));

            // Three more pages reach levels 37 to 45, with 45 in the last slot, Slot8.
            play.Do(Enumerable.Repeat("click " + Guide + "Levels/ButtonDown", 3).ToArray());
            Assert.Equal("Level 45", Text(Guide + "Levels/Slot8"));
            // The collection levels follow the standard ones.
            play.Do("click " + Guide + "Levels/ButtonDown", "click " + Guide + "Levels/Slot0");
            // On the page after 45, Slot0 is B1 and ButtonDown is disabled, so this is the last
            // page.
            Assert.Equal("Level B1", Text(Guide + "CurentLevel"));
            Assert.EndsWith("disabled", play.Show(Guide + "Levels/ButtonDown"));
        }

        [Fact]
        public void TheWalkthroughShowsTheCurrentLevelAtOnceAndAnotherOnClick()
        {
            play.Do("load WalkthroughScene", "wait 1.5");
            // Level 1's text is on screen straight after loading, with no click.
            Assert.StartsWith("1. The First Road\n", Text("/Canvas/Display/Text"));
            Assert.EndsWith("\nWalkthrough:\n1. Send a worker to the farm.\n2. Repair the workshop, then build the castle.\n", Text("/Canvas/Display/Text"));

            var buttons = play.Find("/Canvas/Levels").transform;
            // Clicking the second button turns the first toggle off and shows level 45's
            // screenshot and text.
            Pointer.Click(buttons.GetChild(1).gameObject);
            Assert.False(buttons.GetChild(0).GetComponent<Toggle>().isOn);
            Assert.Equal("Screenshot active sprite=45 fill=1.00", play.Show("/Canvas/Display/Screenshot"));
            // The count is the last '|' part of each objective.
            Assert.Equal("45. The Last Harvest\n\nGoals:\n - Gather 20 food\n - Build 15 houses\n\n"
                + "Walkthrough:\n1. Build the farm first.\n2. Upgrade the houses while the food comes in.\n", Text("/Canvas/Display/Text"));
        }

        [Fact]
        public void AWalkthroughWithoutObjectivesHasNoGoals()
        {
            // Built in code with an empty objective list: the Goals block is dropped, leaving
            // three newlines between the title and Walkthrough.
            var item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = 45;
            item.LevelObjectives = new List<string>();
            Assert.Equal("45. The Last Harvest\n\n\nWalkthrough:\n1. Build the farm first.\n2. Upgrade the houses while the food comes in.\n", item.GetWalkthroughText());
        }

        [Fact]
        public void TheCreditsListTheAuthorsInFileOrderAndScrollUp()
        {
            play.Do("load CreditsScene", "wait 1.5");
            var roll = (RectTransform)play.Find("/Canvas/Roll").transform;
            // Each active row as the first letter of its name and its text: H rows are headers, B
            // rows body lines, and empty B rows sit between sections.
            var lines = roll.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name[0] + ":" + t.GetComponent<Text>().text);
            Assert.Equal(new[]
            {
                "B:", "H:Game design", "B:Levels and story", "B:Balance and testing", "B:", "H:Art", "B:Characters and buildings",
                "B:", "H:Music and sound", "B:Soundtrack", "B:", "H:Thanks", "B:To everyone who played the early versions"
            }, lines);
            float y = roll.anchoredPosition.y;
            play.Do("wait 1");
            // The roll rises 100 units in one second, compared to two decimal places.
            Assert.Equal(y + 100, roll.anchoredPosition.y, 2);
        }

        const string Music = "/Canvas/MusicPanel/";

        [Fact]
        public void TheMusicPanelPlaysStopsAndSavesATrack()
        {
            // Starting track_1 after track_0 puts track_0 back to its play sprite, so one track
            // plays at a time.
            play.Do("load MusicScene", "wait 1.5", "click " + Music + "Track0/track_0", "click " + Music + "Track1/track_1");
            Assert.Equal("track_0 active sprite=play fill=1.00", play.Show(Music + "Track0/track_0"));
            Assert.Equal("track_1 active sprite=stop fill=1.00", play.Show(Music + "Track1/track_1"));
            var source = UnityEngine.Object.FindObjectOfType<AudioSource>();
            // The scene's AudioSource plays harvest_song, the clip of track_1.
            Assert.Equal("harvest_song", source.clip.name);
            Assert.True(source.isPlaying);
            play.Do("click " + Music + "Track1/track_1");
            Assert.False(source.isPlaying);
            Assert.Equal("track_1 active sprite=play fill=1.00", play.Show(Music + "Track1/track_1"));

            // The save note stays hidden until a track is saved.
            Assert.Equal("SaveText \"Saved to Documents/Game_OST\" inactive", play.Show(Music + "SaveText"));
            play.Do("click " + Music + "Track0/main_theme");
            Assert.True(File.Exists(Path.Combine(Documents, "Game_OST", "main_theme.mp3")));
            Assert.Equal("SaveText \"Saved to Documents/Game_OST\" active", play.Show(Music + "SaveText"));
        }

        [Theory]
        [InlineData("Game_OST", "MusicScene", Music + "Folder")]
        [InlineData("Game_Wallpapers", "WallpapersScene", Wallpapers + "Small/meadow(320x180)", Wallpapers + "Big/1280x1024", Wallpapers + "Big/Folder")]
        [UnsupportedOSPlatform("windows")]
        public void GoToFolderOpensTheSaveFolderInTheFileBrowser(string folder, string scene, params string[] clicks)
        {
            // A stand-in file browser that notes the folder it is asked to open.
            var bin = Directory.CreateDirectory(Path.Combine(home, "bin")).FullName;
            var opened = Path.Combine(home, "opened");
            // The script writes its first argument to a .part file, then renames it, so the
            // polling below never reads a half-written path.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + opened + ".part\" && mv \"" + opened + ".part\" \"" + opened + "\"\n");
            // Sets the executable bits; File.SetUnixFileMode is not supported on Windows, which
            // the attribute on this theory excludes.
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // With bin first on PATH, a call to xdg-open finds this script.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + oldPath);

            play.Do("load " + scene, "wait 1.5");
            play.Do(clicks.Select(c => "click " + c).ToArray());
            // Polls up to 100 times 50 ms, five seconds in all, for the file to appear.
            for (int i = 0; i < 100 && !File.Exists(opened); i++)
                Thread.Sleep(50);
            Assert.Equal("", play.Errors);
            // Trim removes echo's newline and TrimEnd a trailing slash, so the path matches with
            // or without one.
            Assert.Equal(Path.Combine(Documents, folder), File.ReadAllText(opened).Trim().TrimEnd('/'));
        }

        [Fact]
        public void TheMusicListPlaysOnWithTheNextTrackAndSavesATrack()
        {
            play.Do("load MusicCeScene", "wait 1.5", "click /Canvas/MusicList/MusicTrack(Clone)/Play");
            var rows = play.Find("/Canvas/MusicList").transform;
            // on(i) is whether row i's play toggle is on.
            Func<int, bool> on = i => rows.GetChild(i).GetComponentInChildren<Toggle>().isOn;
            Assert.True(on(0));
            // After 10.5 s the first track has given way to the second; 8 s later play has come
            // back round to the first.
            play.Do("wait 10.5");
            Assert.Equal((false, true), (on(0), on(1)));
            play.Do("wait 8");
            Assert.Equal((true, false), (on(0), on(1)));

            play.Do("click /Canvas/MusicList/MusicTrack(Clone)/Download", "wait 0.2");
            // The first row's track is saved as "Game main_theme.mp3".
            Assert.True(File.Exists(Path.Combine(Documents, "Game_OST", "Game main_theme.mp3")));
            var saved = play.Find("/Canvas/SaveText").GetComponent<Text>();
            Assert.Equal("The track is saved to " + Path.Combine(Documents, "Game_OST"), saved.text);
            // The note is still on 3.7 s after the click and gone by 4.7 s.
            play.Do("wait 3.5");
            Assert.True(saved.enabled);
            play.Do("wait 1");
            Assert.False(saved.enabled);
        }

        const string Wallpapers = "/Canvas/Wallpapers/";

        [Fact]
        public void AWallpaperShowsBigAndItsChosenSizeIsSaved()
        {
            play.Do("load WallpapersScene", "wait 1.5", "click " + Wallpapers + "Small/river(320x180)");
            Assert.False(play.Find(Wallpapers + "Small").activeSelf);
            // The big view loads the 1920-wide river image, and Folder stays disabled until a size
            // is saved.
            Assert.Equal(1920, play.Find(Wallpapers + "Big/BigPicture").GetComponent<Image>().sprite.texture.width);
            Assert.EndsWith("disabled", play.Show(Wallpapers + "Big/Folder"));

            play.Do("click " + Wallpapers + "Big/1920x1080");
            var copy = Path.Combine(Documents, "Game_Wallpapers", "river(1920x1080).jpg");
            // The copy matches the source under assets/wallpapers byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "assets", "wallpapers", "river(1920x1080).jpg")), File.ReadAllBytes(copy));
            Assert.Equal("Saved to Documents/Game_Wallpapers", Text(Wallpapers + "Big/SaveText"));
            Assert.DoesNotContain("disabled", play.Show(Wallpapers + "Big/Folder"));

            play.Do("click " + Wallpapers + "Back");
            Assert.True(play.Find(Wallpapers + "Small").activeSelf);
            Assert.False(play.Find(Wallpapers + "Big").activeSelf);
        }

        [Fact]
        public void ASavedWallpaperIsNeverOverwritten()
        {
            // A file already under the saved name keeps its content when the same size is clicked.
            var copy = Path.Combine(Directory.CreateDirectory(Path.Combine(Documents, "Game_Wallpapers")).FullName, "meadow(1280x1024).jpg");
            File.WriteAllText(copy, "mine");
            play.Do("load WallpapersScene", "wait 1.5", "click " + Wallpapers + "Small/meadow(320x180)", "click " + Wallpapers + "Big/1280x1024");
            Assert.Equal("mine", File.ReadAllText(copy));
        }

        const string Artefacts = "/Canvas/ArtefactsPanel/";

        /// <summary>
        /// Creates and loads a profile, unlocks artef&lt;i&gt; for each given number, saves marks
        /// as current_artefs, then loads the artefacts scene.
        /// </summary>
        void Profile(int marks, params int[] unlocked)
        {
            ProfileManager.CreateProfile("Ann");
            ProfileManager.LoadProfile("Ann");
            foreach (int i in unlocked)
                ProfileManager.SetProperty("artef" + i, 1);
            ProfileManager.SetProperty("current_artefs", marks);
            ProfileManager.SaveProfile();
            play.Do("load ArtefactsScene", "wait 1.5");
        }

        /// <summary>
        /// Numbers 1 to 5 of the active check marks run together, e.g. "124" when checks 1, 2 and 4
        /// are on.
        /// </summary>
        string Marked => string.Concat(Enumerable.Range(1, 5).Where(i => play.Find(Artefacts + "Checks/check" + i).activeSelf));

        [Fact]
        public void UpToThreeUnlockedArtefactsAreMarkedAndSavedOnClose()
        {
            Profile(0, 1, 2, 3, 4);
            // Four unlocked and none marked: the count is against a limit of 3, artef5 is hidden,
            // the tutorial hint shows and timeScale 0 pauses the game.
            Assert.Equal("Choose the artefacts to use: 0/3", Text(Artefacts + "Header"));
            Assert.False(play.Find(Artefacts + "Artefacts/artef5").activeSelf);
            Assert.True(play.Find(Artefacts + "artef_tutor").activeSelf);
            Assert.Equal(0f, Time.timeScale);

            play.Do("click " + Artefacts + "Artefacts/artef1", "click " + Artefacts + "Artefacts/artef2", "click " + Artefacts + "Artefacts/artef4", "click " + Artefacts + "Artefacts/artef3");
            // The fourth click, on artef3, is past the limit and marks nothing, leaving 124; a tip
            // stays up until leave.
            Assert.Equal("124", Marked);
            Assert.Equal("Choose the artefacts to use: 3/3", Text(Artefacts + "Header"));
            Assert.Equal(("Lucky Horseshoe", "Found by the old smithy."), (Text(Artefacts + "Tip/Name"), Text(Artefacts + "Tip/Text")));
            play.Do("leave");
            Assert.False(play.Find(Artefacts + "Tip").activeSelf);

            play.Do("click " + Artefacts + "Close");
            // Close saves the marks as digits in ascending order and sets timeScale back to 1; on
            // the next visit the tutorial hint is gone.
            Assert.Equal("current_artefs = 124", play.Do("prop current_artefs"));
            Assert.Equal(1f, Time.timeScale);
            play.Do("load ArtefactsScene", "wait 1.5");
            Assert.False(play.Find(Artefacts + "artef_tutor").activeSelf);
            Assert.Equal("124", Marked);
        }

        [Theory]
        [InlineData(31, "13", 13)]
        [InlineData(50, "5", 5)]
        public void SavedDigitsMarkTheirArtefactsAndAreWrittenBackInOrder(int saved, string marked, int written)
        {
            // 31 marks artefacts 3 and 1 and is written back sorted as 13; 50 marks 5 only, the 0
            // matching no artefact, and is written back as 5.
            Profile(saved, 1, 2, 3, 4, 5);
            Assert.Equal(marked, Marked);
            play.Do("click " + Artefacts + "Close");
            Assert.Equal("current_artefs = " + written, play.Do("prop current_artefs"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithNoArtefactUnlockedThePanelHides(bool profile)
        {
            if (profile)
                Profile(0);
            else
                play.Do("load ArtefactsScene", "wait 1.5");
            // With an empty profile or none loaded, the panel hides and time keeps running.
            Assert.False(play.Find(Artefacts).activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheModelViewerListsAndRotatesItsModelsAndRereadsTheirTexturesOnFocus()
        {
            var textures = Directory.CreateDirectory(Path.Combine(home, "assets", "textures"));
            // The working directory becomes home, under which an empty assets/textures folder now
            // exists.
            Environment.CurrentDirectory = textures.Parent.Parent.FullName;
            play.Do("load Model3DScene", "wait 1.5");
            var models = play.Find("/Canvas/Models").GetComponent<Dropdown>();
            Assert.Equal(new[] { "Barn", "Mill" }, models.options.Select(o => o.text));
            // The used textures are listed with CRLF line ends.
            Assert.Equal("barn_wood\r\nbarn_roof\r\n", Text("/Canvas/UsingTextures/Text"));
            var barn = play.Find("/3D/Barn").transform;
            play.Do("key LeftArrow");
            // LeftArrow turns Barn so its rotation's y is positive; RightArrow turns it back to 0
            // within five decimal places.
            Assert.True(barn.localRotation.y > 0);
            play.Do("key RightArrow");
            Assert.Equal(0, barn.localRotation.y, 5);

            play.Do("pick /Canvas/Models Mill");
            // Picking Mill hides Barn and shows Mill; picking Barn brings it back before the
            // texture check.
            Assert.Equal((false, true), (barn.gameObject.activeSelf, play.Find("/3D/Mill").activeSelf));
            play.Do("pick /Canvas/Models Barn");
            // A png edited outside the program: the game's 64x32 logo. The file system's clock is coarser than
            // DateTime.Now, so the write time is set to a moment after the viewer's last check.
            var png = Path.Combine(textures.FullName, "barn_wood.png");
            File.Copy(Path.Combine(Application.streamingAssetsPath, "Logos", "logo.png"), png);
            File.SetLastWriteTime(png, DateTime.Now);
            play.Do("focus off");
            // While focus is off Barn keeps its old 64x64 texture; the png is read again only when
            // focus returns, giving 64x32.
            Assert.EndsWith("texture=barn_wood 64x64", play.Show("/3D/Barn"));
            play.Do("focus on");
            Assert.EndsWith("texture=barn_wood 64x32", play.Show("/3D/Barn"));
        }

        [Fact]
        public void AFocusChangeRaisesItsEvents()
        {
            var holder = Kit.Go("Focus").Add<OnFocusChangeEventHolder>();
            var lost = Kit.Go("Lost");
            // OnLoseFocus is wired to switch Lost off and OnSetFocus to switch the inactive Set
            // on, so each event shows in one object's active state.
            Kit.Wire((UnityEngine.Events.UnityEventBase)Kit.Get(holder, "OnLoseFocus"), lost, nameof(GameObject.SetActive), false);
            var set = Kit.Go("Set").Inactive();
            Kit.Wire((UnityEngine.Events.UnityEventBase)Kit.Get(holder, "OnSetFocus"), set, nameof(GameObject.SetActive), true);
            play.Do("focus off");
            Assert.Equal((false, false), (lost.activeSelf, set.activeSelf));
            play.Do("focus on");
            Assert.True(set.activeSelf);
        }
    }
}
