/*
 * Drives the game through scripted Play sessions to check awards: popups on the map and in a
 * level, the awards panel with its medal tints and hover bubble, which income counts toward which
 * award, and the owl gallery. Map and Level start a session from profile properties and bring it
 * to the map or into level_1, and every test disposes its session with using. Popups samples the
 * popup panel frame by frame and records the text of its third child on each frame the panel
 * stands raised.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AwardTests
    {
        /// <summary>
        /// Ends with '/' so that an award name and a sub-path can be appended, e.g. Awards +
        /// "ach_owl" + "/medal".
        /// </summary>
        const string Awards = "/Canvas/AwardsPanel/Window/Scroll/Viewport/Awards/";

        /// <summary>A run on the map with a fresh profile holding the given properties ("key=value").</summary>
        static Play Map(params string[] props)
        {
            var play = new Play().AtMenu(props);
            play.Do("load MapScene", "wait 2");
            return play;
        }

        /// <summary>
        /// The medal image's colour; its alpha tells whether an award is reached, and its RGB
        /// changes with hover.
        /// </summary>
        static Color Tint(Play play, string award) => play.Find(Awards + award + "/medal").GetComponent<Image>().color;

        /// <summary>The names the popup shows, one a frame while it is up, over the seconds.</summary>
        static List<string> Popups(Play play, float seconds, string path = "/Canvas/AchievmentPanel")
        {
            var panel = play.Find(path).transform;
            // The panel's height before sampling counts as hidden, so any frame more than 0.1
            // above it counts as shown.
            float down = panel.localPosition.y;
            var shown = new List<string>();
            // 30 samples a second: Popups(play, 8) steps 240 frames and can record up to 240
            // names.
            for (int i = 0; i < seconds * 30; i++)
            {
                play.Do("frames 1");
                if (panel.localPosition.y > down + 0.1f)
                    shown.Add(panel.GetChild(2).GetComponent<Text>().text);
            }
            return shown;
        }

        /// <summary>level_1 past its briefing, for a player who has seen the map with the given properties.</summary>
        static Play Level(params string[] props)
        {
            var play = Map(props);
            // Skipping the briefing dialog and pressing play leaves the level running for the
            // income tests.
            play.Do("load level_1", "wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        [Fact]
        public void AReachedAwardPopsUpAndThePanelShowsItWithItsBubble()
        {
            using var play = Map("level1_medal=3");
            Assert.Contains("A Perfect Start", Popups(play, 8));
            Assert.Equal("ach_stars_1 = 1", play.Do("prop ach_stars_1"));

            play.Do("click /Canvas/Awards");
            // The " active" flags are stripped, so only sprites, fills and texts are compared.
            Assert.Equal("medal sprite=ach_stars_1 fill=1.00\nframe sprite=none fill=1.00\nname \"A Perfect Start\"\n"
                + "text \"Earn three stars on the first level.\"\nresult \"\"",
                play.Do("show " + Awards + "ach_stars_1/medal", "show " + Awards + "ach_stars_1/frame", "show " + Awards + "ach_stars_1/name",
                    "show " + Awards + "ach_stars_1/text", "show " + Awards + "ach_stars_1/result").Replace(" active", ""));
            // A three-argument Color has alpha 1, so the reached medal is fully opaque and grey.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f), Tint(play, "ach_stars_1"));

            play.Do("hover " + Awards + "ach_owl");
            Assert.Equal("header \"Owl Watcher\"\ncontent \"Owl pieces to find: 1.\"\nresult \"Collected: 0/1\"",
                play.Do("show " + Awards + "bubble/header", "show " + Awards + "bubble/content", "show " + Awards + "bubble/result").Replace(" active", ""));
            Assert.Equal(play.Find(Awards + "ach_owl").transform.position, play.Find(Awards + "bubble").transform.position);
            // The unreached owl award has alpha 0; hover lightens its RGB from 0.5 to 0.7, and
            // leaving restores 0.5.
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 0f), Tint(play, "ach_owl"));
            play.Do("leave");
            // Leaving sends the bubble to z -1000 rather than hiding it.
            Assert.Equal(-1000, play.Find(Awards + "bubble").transform.position.z);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0f), Tint(play, "ach_owl"));
            Assert.Equal("", play.Errors);
        }

        /// <summary>
        /// Rows: 0 stars shows the next target 3 and "0/3", unreached; 3 stars shows 10 and "3/10",
        /// reached; 30 stars shows 0 and an empty result.
        /// </summary>
        [Theory]
        [InlineData(0, "3", "Collected: 0/3", false)]
        [InlineData(3, "10", "Collected: 3/10", true)]
        [InlineData(30, "0", "", true)]
        public void AnAwardShowsItsNextLevelAndIsTintedOnceTheFirstIsReached(int stars, string next, string collected, bool reached)
        {
            using var play = Map("ach_stars=" + stars);
            play.Do("click /Canvas/Awards");
            Assert.Equal($"text \"Levels with three stars: {next}.\" active", play.Show(Awards + "ach_stars/text"));
            Assert.Equal($"result \"{collected}\" active", play.Show(Awards + "ach_stars/result"));
            Assert.Equal(reached ? 1f : 0f, Tint(play, "ach_stars").a);
        }

        [Fact]
        public void PopupsReachedTogetherShowOneAfterAnotherForThreeSecondsEach()
        {
            // Both awards are reached at once, so their popups must follow each other, not
            // overlap.
            using var play = Map("level1_medal=3", "Owl_1=1");
            var shown = Popups(play, 14);
            Assert.Equal(new[] { "A Perfect Start", "Owl Watcher" }, shown.Distinct());
            // 80 to 90 frames at 30 a second is just under three seconds per popup within the 420
            // sampled frames.
            Assert.InRange(shown.Count(s => s == "A Perfect Start"), 80, 90);
            Assert.InRange(shown.Count(s => s == "Owl Watcher"), 80, 90);
        }

        [Fact]
        public void IncomeInALevelPopsUpAReachedAwardAndTheResultAddsTheRest()
        {
            // One farm click moves ach_food from 45 to 55, which reaches the award shown in the
            // level's top bar.
            using var play = Level("ach_food=45");
            play.Do("click /farm");
            Assert.Contains("Harvest Home", Popups(play, 16, "/TopBar/AchievmentPanel"));
            Assert.Equal("ach_food = 55", play.Do("prop ach_food"));
            play.Do("click /farm", "wait 14");
            // Completes the level directly instead of playing it to the end.
            CLevelController.Instance.SetLevelComplete();
            play.Do("wait 1", "click /LevelCanvas/DialogPanel/next", "click /LevelCanvas/StartPanel/play_button", "wait 3.5");
            // Reloading the profile shows that the level result stored the second click, bringing
            // ach_food to 65.
            ProfileManager.LoadProfile("Ann");
            Assert.Equal("ach_food = 65", play.Do("prop ach_food"));
            Assert.Equal("", play.Errors);
        }

        /// <summary>
        /// Which award an income counts for: a shown resource by its name less "_res", a hidden one
        /// (1x1 sprite) by its own name, the workers' strokes and train loads by theirs; unlisted awards none.
        /// </summary>
        [Theory]
        [InlineData("wood_res", false, "ach_wood")]
        [InlineData("farmer_stroke", true, "ach_people")]
        [InlineData("train_load_objective", true, "ach_road_1")]
        [InlineData("ach_wigwam", true, "ach_wigwam")]
        [InlineData("iron_res", false, "ach_iron")]
        public void AnIncomeCountsForItsAward(string resource, bool hidden, string award)
        {
            // Example row: wood_res with a 64x64 sprite is shown, drops "_res" and adds 3 to
            // ach_wood; iron_res names no listed award, so ach_iron stays 0.
            using var play = Level();
            var res = new ResourceList();
            // A 1x1 sprite marks a resource as hidden; any other size marks it as shown.
            res.AddResource(Host.Kit.Sprite(resource, hidden ? 1 : 64, hidden ? 1 : 64), 3);
            // Each pass counts only its own kind, so the income counts once.
            CLevelController.Instance.AddResource(res);
            CLevelController.Instance.AddHiddenResources(res);
            // Writes the counted awards to the profile before GetProperty reads them.
            CInGameAwards.Instance.SaveResults();
            Assert.Equal(award == "ach_iron" ? 0 : 3, ProfileManager.GetProperty(award));
        }

        [Fact]
        public void TheOwlGalleryShowsCollectedOwlsInColourAndClearsTheMapsMark()
        {
            // A collected Owl_2 and a set puzzle_attention flag make the map show its exclamation
            // mark.
            using var play = Map("Owl_2=1", "puzzle_attention=1");
            Assert.True(play.Find("/Canvas/PuzzleScene/PuzzleExclamation").activeSelf);
            play.Do("click /Canvas/PuzzleScene", "wait 2");
            Assert.Equal("PuzzleScene", play.Scene);
            Assert.Equal("puzzle_attention = 0", play.Do("prop puzzle_attention"));
            // A collected owl keeps its own sprite untinted, while an uncollected one is tinted
            // black.
            Assert.Equal("body sprite=owl_2", play.Do("tree /Parts/Owl_2/Owl_2(Clone)/body"));
            Assert.Equal("body sprite=owl_1 color=RGBA(0.000, 0.000, 0.000, 1.000)", play.Do("tree /Parts/Owl_1/Owl_1(Clone)/body"));

            // Only the collected owl enters its Click animation state.
            play.Do("click /Parts/Owl_2", "click /Parts/Owl_1");
            Assert.True(play.Find("/Parts/Owl_2/Owl_2(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Click"));
            Assert.False(play.Find("/Parts/Owl_1/Owl_1(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Click"));
            // Back on the map the mark stays hidden, since opening the gallery set
            // puzzle_attention to 0.
            play.Do("click /Canvas/Back", "wait 2");
            Assert.False(play.Find("/Canvas/PuzzleScene/PuzzleExclamation").activeSelf);
        }
    }
}
