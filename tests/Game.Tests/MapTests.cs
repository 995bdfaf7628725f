/*
 * Exercises the main menu, the cartoon scenes and the world map through Play runs. Menu starts at
 * the main menu with a build string and a profile holding the given key=value properties, and Map
 * then loads MapScene. Tests read which level and cartoon buttons are interactable and which scene
 * Play reports. They also read profile values printed by the prop and string commands, whose lines
 * a multi-command Do joins with newlines. Medal properties decide what opens, and the build
 * strings decide which map parts exist or open without medals.
 */
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Prefix of the scrolling map content; level and object paths hang below it.
        /// </summary>
        const string Move = "/Canvas/Map/Viewport/Move/";

        /// <summary>A run at the main menu with a fresh profile holding the given properties ("key=value").</summary>
        static Play Menu(string build = null, params string[] props)
        {
            return new Play(build).AtMenu(props);
        }

        static Play Map(string build = null, params string[] props)
        {
            var play = Menu(build, props);
            play.Do("load MapScene", "wait 2");
            return play;
        }

        /// <summary>
        /// A level or cartoon counts as open when its Button is interactable.
        /// </summary>
        static bool Open(Play play, string path) => play.Find(path).GetComponent<Button>().interactable;

        [Fact]
        public void StartPlayingFromTheMenuPlaysTheFirstCartoonOnTheFirstVisit()
        {
            using var play = Menu();
            // The run is still in MainMenuScene after 1 s and reaches cartoon_1 by 3.5 s.
            play.Do("click /Canvas/Play", "wait 1");
            Assert.Equal("MainMenuScene", play.Scene);
            play.Do("wait 2.5");
            Assert.Equal("cartoon_1", play.Scene);
            // The first visit records Map_first_start = 1 and points the cartoon's exit at
            // MapScene.
            Assert.Equal("Map_first_start = 1\nAfterCartooneScene = MapScene", play.Do("prop Map_first_start", "string AfterCartooneScene"));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void LaterVisitsGoStraightToTheMapAndQuitEndsTheGame()
        {
            // With Map_first_start already set, Play skips the cartoon and leads to the map.
            using var play = Menu(null, "Map_first_start=1");
            play.Do("click /Canvas/Play", "wait 3.5");
            Assert.Equal("MapScene", play.Scene);
            play.Do("click /Canvas/Menu", "frames 3");
            Assert.Equal("MainMenuScene", play.Scene);
            play.Do("click /Canvas/Quit");
            Assert.True(play.Runner.Ended);
        }

        [Fact]
        public void WatchingACartoonShowsItsCaptionsThenOpensTheStoredScene()
        {
            using var play = Menu();
            play.Do("click /Canvas/Play", "wait 3.5");
            // A caption changes after a 6 s wait or on a click on the picture. Next leaves through
            // LoadingScene to the scene stored in AfterCartooneScene.
            Assert.Equal("Text \"Far to the west lay a valley that no wagon had ever crossed.\" active", play.Show("/Canvas/Text"));
            play.Do("wait 6");
            Assert.StartsWith("Text \"A handful of settlers", play.Show("/Canvas/Text"));
            Assert.True(play.Find("/Cartoon/picture_1").activeSelf);
            play.Do("click /Cartoon/picture_1");
            Assert.StartsWith("Text \"First they had to clear the road.", play.Show("/Canvas/Text"));
            play.Do("click /Canvas/Next");
            Assert.Equal("LoadingScene", play.Scene);
            play.Do("wait 2");
            Assert.Equal("MapScene", play.Scene);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void ACartoonWithoutCaptionsGoesOnWhenItsTimeIsUp()
        {
            using var play = Menu();
            play.Do("click /Canvas/Play", "wait 3.5");
            // An added CCartoonScene with no captions and 1 s per caption still moves on once its
            // time is up, landing on MapScene 1.5 s later.
            var empty = new GameObject("Empty").AddComponent<CCartoonScene>();
            empty.strings = new System.Collections.Generic.List<string>();
            empty.single_string_time = 1;
            play.Do("wait 1.5");
            Assert.Equal("MapScene", play.Scene);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void ALevelWithACartoonPlaysItFirstAndSkipGoesOnToTheLevel()
        {
            // Under MAP_CHEATS level_5 opens at once. Clicking it plays cartoon_2 first, and Skip
            // goes on to the level.
            using var play = Map("STANDART MAP_CHEATS");
            play.Do("click " + Move + "StandartLevels/level_5", "wait 2");
            Assert.Equal("cartoon_2", play.Scene);
            play.Do("click /Canvas/Skip", "wait 2");
            Assert.Equal("level_5", play.Scene);
        }

        [Fact]
        public void TheMapShowsProgressAndOpensTheNextLevel()
        {
            // A new profile sees level_1 open and level_2 closed, though level_2 still shows its
            // number.
            using var play = Menu();
            play.Do("click /Canvas/Play", "wait 3.5", "click /Canvas/Skip", "wait 2");
            Assert.Equal("MapScene", play.Scene);
            Assert.True(Open(play, Move + "StandartLevels/level_1"));
            Assert.False(Open(play, Move + "StandartLevels/level_2"));
            Assert.Equal("Index \"2\" active", play.Show(Move + "StandartLevels/level_2/Index"));

            // Saving level1_medal 2 and reloading the map redraws progress: two stars rather than
            // three, and level_2 now opens.
            ProfileManager.SetProperty("level1_medal", 2);
            ProfileManager.SaveProfile();
            play.Do("load MapScene", "wait 2");
            Assert.True(play.Find(Move + "StandartLevels/level_1/Star_2").activeSelf);
            Assert.False(play.Find(Move + "StandartLevels/level_1/Star_3").activeSelf);
            Assert.True(Open(play, Move + "StandartLevels/level_2"));
            Assert.Equal(Vector3.zero, play.Find(Move + "StandartLevels/level_2").transform.position);

            // A level without a cartoon passes through LoadingScene, with AfterCartooneScene
            // naming the level.
            play.Do("click " + Move + "StandartLevels/level_2");
            Assert.Equal("LoadingScene", play.Scene);
            Assert.Equal("AfterCartooneScene = level_2", play.Do("string AfterCartooneScene"));
            play.Do("wait 2");
            Assert.Equal("level_2", play.Scene);
            Assert.Equal("", play.Errors);
        }

        [Theory]
        [InlineData(null, "", "StandartLevels/level_3", false)]
        [InlineData(null, "level2_medal=1", "StandartLevels/level_3", true)]
        [InlineData(null, "", "ExtraLevels/level_101", true)]
        [InlineData("STANDART COLLECTION", "", "ColectionsLevels/level_1001", true)]
        [InlineData("STANDART MAP_CHEATS", "", "StandartLevels/level_5", true)]
        public void ALevelOpensWhenTheLevelBeforeItHasAMedal(string build, string medal, string level, bool open)
        {
            // An empty medal string adds no property. Rows: level_3 needs level2_medal, level_101
            // opens from the start, level_1001 opens under COLLECTION, and level_5 opens under
            // MAP_CHEATS; the Open child follows the button.
            using var play = Map(build, medal == "" ? new string[0] : new[] { medal });
            Assert.Equal(open, Open(play, Move + level));
            Assert.Equal(open, play.Find(Move + level + "/Open").activeSelf);
        }

        [Fact]
        public void TheCollectionBlockerCatchesTheClicksUntilLevel13HasAMedal()
        {
            using var play = Map("STANDART COLLECTION");
            // Without level13_medal a click on level_1001 stays on the map, even though its button
            // is open. After the medal is set and the map reloaded, the level loads.
            play.Do("click " + Move + "ColectionsLevels/level_1001", "wait 2");
            Assert.Equal("MapScene", play.Scene);
            ProfileManager.SetProperty("level13_medal", 1);
            play.Do("load MapScene", "wait 2", "click " + Move + "ColectionsLevels/level_1001", "wait 2");
            Assert.Equal("level_1001", play.Scene);
        }

        [Theory]
        [InlineData(null, "", "/Canvas/cartoon_1", true)]
        [InlineData(null, "", "/Canvas/cartoon_2", false)]
        [InlineData(null, "level12_medal=1", "/Canvas/cartoon_2", true)]
        [InlineData("STANDART MAP_CHEATS", "", "/Canvas/cartoon_2", true)]
        public void ACartoonOpensWithTheMedalOfItsLevel(string build, string medal, string cartoon, bool open)
        {
            // cartoon_1 opens from the start, while cartoon_2 needs level12_medal or MAP_CHEATS.
            using var play = Map(build, medal == "" ? new string[0] : new[] { medal });
            Assert.Equal(open, Open(play, cartoon));
        }

        [Theory]
        [InlineData("STANDART MAP_CHEATS", "M", "StandartLevels/level_5")]
        [InlineData("STANDART COLLECTION", "L", "ColectionsLevels/level_1001")]
        public void TheKeysDropTheMapCheatsAndTheCollectionForTheRun(string build, string key, string level)
        {
            using var play = Map(build);
            // Key M drops MAP_CHEATS and key L drops COLLECTION for the rest of the run, so the
            // reloaded map keeps the level closed.
            play.Do("key " + key, "load MapScene", "wait 2");
            Assert.False(Open(play, Move + level));
        }

        [Theory]
        [InlineData(null, "level1_medal=1", "level_2")]
        [InlineData("STANDART COLLECTION", "level1_medal=1", "level_1001")]
        public void PlayGoesToTheLastOpenLevel(string build, string medal, string scene)
        {
            using var play = Map(build, medal);
            // With level 1 medalled, Play on the map goes to level_2, or to level_1001 under
            // COLLECTION.
            play.Do("click /Canvas/Play", "wait 2");
            Assert.Equal(scene, play.Scene);
        }

        [Theory]
        [InlineData("level1_medal=3", "level2_medal=1", false)]
        [InlineData("level1_medal=3", "level2_medal=2", true)]
        [InlineData("level1_medal=1", "BonusNeedStarCount=1", true)]
        public void TheBonusExclamationShowsWhenEnoughStarsAreEarned(string first, string second, bool shown)
        {
            // Read as star totals, 3 + 1 = 4 hides the mark and 3 + 2 = 5 shows it, while
            // BonusNeedStarCount=1 lets a single star show it.
            using var play = Map(null, first, second);
            Assert.Equal(shown, play.Find("/Canvas/Bonus/BonusExclamation").activeSelf);
        }

        [Fact]
        public void HoveringALevelShowsItsNumberOrTheLevelThatOpensIt()
        {
            using var play = Map(null, "level1_medal=1");
            // A closed level names the level that opens it, an open one shows its number, and
            // leave hides the bubble.
            play.Do("hover " + Move + "StandartLevels/level_3");
            Assert.Equal("Text \"Opens after level 2\" active", play.Show("/Canvas/bubble/Text"));
            play.Do("hover " + Move + "StandartLevels/level_2");
            Assert.Equal("Text \"2\" active", play.Show("/Canvas/bubble/Text"));
            play.Do("leave");
            Assert.False(play.Find("/Canvas/bubble").activeSelf);
        }

        [Fact]
        public void TheArrowsScrollTheMapWhileHovered()
        {
            using var play = Map();
            var move = play.Find(Move.TrimEnd('/')).transform;
            float start = move.position.x;
            // Hovering the left arrow moves the content right by more than 50 units in 1 s. Three
            // seconds after leave it has stopped and holds still.
            play.Do("hover /Canvas/ArrowLeft", "wait 1");
            Assert.True(move.position.x > start + 50);
            play.Do("leave", "wait 3");
            float stopped = move.position.x;
            play.Do("wait 1");
            Assert.Equal(stopped, move.position.x);
        }

        [Fact]
        public void AMapObjectOpensTheInfoPanelWithItsTexts()
        {
            using var play = Map();
            play.Do("click " + Move + "map_mill");
            Assert.Equal("Header \"The Old Mill\" active", play.Show("/Canvas/InfoPanel/Header"));
        }

        [Theory]
        [InlineData("STANDART", true)]
        [InlineData("STANDART COLLECTION", false)]
        public void AnObjectMarkedForABuildIsRemovedInIt(string build, bool kept)
        {
            using var play = Map(build);
            // show returns text starting with error when the object is absent, so kept means the
            // object exists in that build.
            Assert.Equal(kept, !play.Do("show /Canvas/CollectorsEdition").StartsWith("error"));
        }
    }
}
