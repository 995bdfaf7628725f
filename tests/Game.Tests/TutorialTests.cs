/*
 * Drives level_1's tutorial through a Play session and checks the order of its hints, their arrows
 * and the tutorial canvas's sorting order, along with cheat keys, the hint switch-off and the
 * in-game guide. Playing starts a session past the briefing, Until advances frames until a
 * condition holds, and ThroughTheWorkshop clears the first three hints for the later tests. The
 * tests also set static state directly, such as ProfileManager's difficulty and properties and
 * GameController.CurrentLevelNumber, and read Time.timeScale.
 */
using System.Linq;
using game;
using Host;
using UnityEngine;
using Xunit;
using Image = UnityEngine.UI.Image;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// The same object is both a click target and an arrow target, whose name Targets reports
        /// as "menu_button".
        /// </summary>
        const string Menu = "/LevelCanvas/InterfacePanel/menu_button";

        /// <summary>level_1 for a new profile, past its briefing.</summary>
        static Play Playing(string build = null, DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL, string dataDir = null)
        {
            var play = new Play(build, dataDir).WithPlayer();
            // This is set before level_1 loads; EasySkipsTheTimedHint depends on the level
            // starting under it.
            ProfileManager.CurrentProfileDifficulty = difficulty;
            play.Do("load level_1", "wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        /// <summary>
        /// The hint object's activeSelf marks a hint that has not yet ended, while Shown checks
        /// only its visible image panel.
        /// </summary>
        static GameObject Hint(Play play, int n) => play.Find("/TutorialCanvas/hint" + n);

        /// <summary>
        /// Uses activeInHierarchy, so this is also false when the hint object itself is inactive.
        /// </summary>
        static bool Shown(Play play, int n) => play.Find("/TutorialCanvas/hint" + n + "/image").activeInHierarchy;

        /// <summary>The names of the objects the shown arrows point at.</summary>
        static string Targets() => string.Join(" ", Object.FindObjectsOfType<CTutorialArrow>()
            .Where(a => a.transform.GetChild(0).GetComponent<Image>().enabled)
            .Select(a => ((GameObject)Kit.Get(a, "tipObject")).name));

        /// <summary>
        /// Steps one frame at a time for up to seconds * 30 frames (10 gives 300, 15 gives 450) and
        /// stops early once done holds. The final assert makes a timeout fail the test instead of
        /// letting it run on.
        /// </summary>
        static void Until(Play play, System.Func<bool> done, float seconds = 10)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++)
                play.Do("frames 1");
            Assert.True(done());
        }

        /// <summary>The farm, the menu and its continue, the workshop mended and at work: the first three hints done.</summary>
        static void ThroughTheWorkshop(Play play)
        {
            play.Do("click /farm");
            // Hint 2 does not appear on the farm click itself, so the test polls for it.
            Until(play, () => Shown(play, 2));
            // Opening the menu and pressing continue ends hint 2. The workshop is then clicked
            // twice, with a wait and the scroll panel closed in between.
            play.Do("click " + Menu, "click /LevelCanvas/InGameMenu/continue", "click /workshop", "wait 10", "click /LevelCanvas/scroll_panel/close", "click /workshop");
            Until(play, () => !Hint(play, 3).activeSelf, 15);
        }

        [Fact]
        public void EachHintWaitsForTheDialogueShowsItsArrowsAndEndsAfterItsClicks()
        {
            using var play = new Play();
            play.Do("start", "load level_1", "wait 2");
            // Hint 1 stays hidden while the opening dialogue is up.
            Assert.False(Shown(play, 1));
            play.Do("click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button");
            Assert.Equal("Click the farm: a worker goes there and brings food.", play.Find("/TutorialCanvas/hint1/image/text").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("farm", Targets());
            play.Do("click /TutorialCanvas/hint1/image/skip", "click /farm", "wait 3");
            // Neither hint 1's skip button nor the farm click hides it at once; it remains shown
            // until hint 2 appears.
            Assert.True(Shown(play, 1));
            Until(play, () => Shown(play, 2));
            play.Do("frames 1");
            // One frame after hint 2 shows, hint 1's object is switched off.
            Assert.False(Hint(play, 1).activeSelf);
            var canvas = play.Find("/TutorialCanvas").GetComponent<Canvas>();
            // The canvas sorting order rises from 19 to 21 once the menu is open, and it stays at
            // 21 after continue.
            Assert.Equal(("menu_button", 19), (Targets(), canvas.sortingOrder));
            play.Do("click " + Menu);
            Assert.Equal(("continue", 21), (Targets(), canvas.sortingOrder));
            Assert.True(Shown(play, 2));
            play.Do("click /LevelCanvas/InGameMenu/continue");
            Assert.Equal(("workshop", 21), (Targets(), canvas.sortingOrder));
            Assert.True(Shown(play, 3));
            // An empty Errors string is the expectation that nothing was reported during the run.
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void AnArrowWhoseButtonIsMissingCountsAsDone()
        {
            using var play = new Play().WithPlayer();
            play.Do("load level_1");
            // Waits for the scene so that hint 2's object exists before its first arrow is
            // retargeted.
            Until(play, () => play.Scene == "level_1");
            Hint(play, 2).GetComponent<CTutorialHint>().TutorialArrowConfigs[0].tipObjectName = "lost_button";
            play.Do("wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button", "click /farm");
            Until(play, () => Shown(play, 2));
            play.Do("click " + Menu, "click /LevelCanvas/InGameMenu/continue");
            // Hint 3 showing proves that hint 2 ended even though its arrow's target could not be
            // found.
            Assert.True(Shown(play, 3));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void ATimedHintEndsOnlyWithItsEndResourcesAndTheNextWaitsForItsStartResources()
        {
            using var play = Playing("STANDART CHEATS");
            ThroughTheWorkshop(play);
            Assert.True(Shown(play, 4));
            // Hint 4 points at nothing, and waiting or closing its panel does not end it.
            Assert.Equal("", Targets());
            play.Do("wait 5");
            Assert.True(Shown(play, 4));
            play.Do("click /TutorialCanvas/hint4/image/close");
            Assert.False(Shown(play, 4));
            // Close hides the panel, but the hint object stays active until its end resources
            // arrive.
            Assert.True(Hint(play, 4).activeSelf);
            // Alpha6 is the key that yields tools=50 in the cheat-key test, and that grant ends
            // hint 4. Two frames let the change register.
            play.Do("key Alpha6", "frames 2");
            Assert.False(Hint(play, 4).activeSelf);
            Assert.False(Shown(play, 5));
            // Hint 5 stays hidden until Alpha2 supplies its start resources.
            play.Do("key Alpha2", "frames 2");
            Assert.True(Shown(play, 5));
            Assert.Equal("castle", Targets());
        }

        [Fact]
        public void EasySkipsTheTimedHint()
        {
            // On EASY, hint 4 is never shown, and hint 5 follows directly on Alpha2.
            using var play = Playing("STANDART CHEATS", DIFFICULTY_NAMES.EASY);
            ThroughTheWorkshop(play);
            play.Do("key Alpha2", "frames 2");
            Assert.True(Shown(play, 5));
            Assert.False(Shown(play, 4));
        }

        [Fact]
        public void TurningHintsOffHidesThemAndKeepsThemOffInLaterLevels()
        {
            using var play = Playing();
            play.Do("click /TutorialCanvas/hint1/image/off");
            // The off button stores isShowHint = 0 as a common setting.
            Assert.Equal("isShowHint = 0", play.Do("common isShowHint"));
            Assert.Equal("", Targets());
            Assert.False(Hint(play, 1).activeSelf);

            // Sharing DataDir lets the second session read the setting saved by the first, so none
            // of hints 1 to 5 show there.
            using var later = Playing(dataDir: play.DataDir);
            later.Do("click /farm", "wait 10", "click " + Menu);
            Assert.Equal("", Targets());
            Assert.All(Enumerable.Range(1, 5), n => Assert.False(Shown(later, n)));
            Assert.Equal("", later.Errors);
        }

        [Fact]
        public void CheatKeysAddResourcesChangeTheSpeedResetTheCamerasWipeTheProfileAndWin()
        {
            using var play = Playing("STANDART CHEATS");
            // The medal is set here so that the wipe can later be seen as 0.
            ProfileManager.SetProperty("level1_medal", 2);
            play.Do("key Alpha1", "key Alpha6");
            // Food goes from the level's starting 10 to 60 with Alpha1 (10 + 50), and Alpha6
            // yields 50 tools, which the inventory slot also shows.
            Assert.Equal("food_res=60 wood_res=0 stone_res=0 gold_res=0 iron_res=0 tools=50", play.Do("res"));
            Assert.Equal("50", play.Find("/LevelCanvas/InterfacePanel/Inventory/slot1/count").GetComponent<UnityEngine.UI.Text>().text);
            play.Do("key KeypadPlus", "key KeypadPlus");
            // Each KeypadPlus doubles the speed, 1 to 2 to 4, and KeypadMinus halves it back to 2.
            Assert.Equal(4, Time.timeScale);
            play.Do("key KeypadMinus");
            Assert.Equal(2, Time.timeScale);
            play.Do("key Alpha0", "key C");
            Assert.True(play.Find("/BG Camera").GetComponent<Camera>().enabled);
            // Reloading Tester reads the stored profile, which shows that the keys cleared the
            // medal.
            ProfileManager.LoadProfile("Tester");
            Assert.Equal(0, ProfileManager.GetProperty("level1_medal"));
            play.Do("key KeypadEnter", "wait 1");
            Assert.Equal("The castle stands again. The valley is ours to build.", play.Find("/LevelCanvas/DialogPanel/LeftReplica/root/Text").GetComponent<UnityEngine.UI.Text>().text);
            // KeypadEnter wins the level, which shows the closing dialogue and switches off the
            // tutorial canvas.
            Assert.False(play.Find("/TutorialCanvas").activeSelf);
            Assert.Equal("", play.Errors);
        }

        /// <summary>Without the CHEATS build the keys work only in the Town, level 0 (level_1's scene stands in for it).</summary>
        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void WithoutTheCheatsBuildOnlyTheTownTakesTheKeys(int levelNumber, bool works)
        {
            using var play = new Play();
            play.Do("start", "load level_1");
            // The level number is set after loading but before play starts. Only level 0 gets a
            // CLevelCheats component without the CHEATS build.
            GameController.CurrentLevelNumber = levelNumber;
            play.Do("wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button", "key Alpha1", "key KeypadPlus");
            // The bool cast uses Unity's existence check, so it is false when the component is
            // absent.
            Assert.Equal(works, (bool)play.Find("/LevelCanvas").GetComponent<CLevelCheats>());
            // Only the first token of res is compared: 60 after Alpha1's grant, or the untouched
            // 10.
            Assert.Equal(works ? "food_res=60" : "food_res=10", play.Do("res").Split(' ')[0]);
            Assert.Equal(works ? 2 : 1, Time.timeScale);
        }

        [Fact]
        public void TheMenuOpensTheGuideAtThisLevel()
        {
            using var play = Playing();
            play.Do("click " + Menu, "click /LevelCanvas/InGameMenu/guide", "wait 0.5");
            Assert.Equal("CurentLevel \"Level 1\" active", play.Show("/GuideCanvas/GuidePanel/CurentLevel"));
            Assert.Equal("ScreenImage active sprite=1 fill=1.00", play.Show("/GuideCanvas/GuidePanel/ScreenImage"));
            Assert.Equal("task_body \"Build the castle and gather tools.\" active", play.Show("/GuideCanvas/GuidePanel/Scroll/Strings/task_body"));
            Assert.False(play.Find("/GuideCanvas/GuidePanel/Levels").activeSelf);
            play.Do("key Escape");
            Assert.False(play.Find("/GuideCanvas/GuidePanel").activeSelf);
            // After Escape closes the guide, the menu's continue button is still enabled.
            Assert.DoesNotContain("disabled", play.Show("/LevelCanvas/InGameMenu/continue"));
        }
    }
}
