/*
 * Plays the mahjong bonus level through a Play run, clicking chips by their /Board/LayerN/ChipM
 * paths and reading MajongChip state. Chips lists the chips still on the board, and Open picks the
 * first two open chips that share a type. Clear keeps clicking such pairs, half a second apart,
 * until Open finds none. The tests cover which chips are free, selection and blocked clicks, the
 * shuffle, the menu's pause, and the result with its saved medal.
 */
using System.Linq;
using game;
using Majong;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The mahjong level (host/Scenes/MajongScene.cs): layer 0 is A B C D / E F G H with types
    /// 1 2 1 2 / 3 4 4 3, layer 1 holds types 5 6 / 6 5 on B C / F G.
    /// </summary>
    public class MajongTests
    {
        static Play Level()
        {
            var play = new Play().WithPlayer("Ann");
            // The three seconds of loading count toward the result time.
            play.Do("load level_1001", "wait 3");
            return play;
        }

        static MajongChip Chip(Play play, string path) => play.Find("/Board/Layer" + path).GetComponent<MajongChip>();

        /// <summary>
        /// Completed chips are filtered out, so the length counts the chips still to clear: 12 at
        /// the start.
        /// </summary>
        static MajongChip[] Chips(Play play) => play.Find("/Board").GetComponentsInChildren<MajongChip>().Where(c => !c.IsCompleted).ToArray();

        static void Click(Play play, params string[] paths)
        {
            foreach (var path in paths)
                play.Do("click /Board/Layer" + path);
        }

        /// <summary>
        /// Alpha of the selection image: 1 when selected, 0 when not.
        /// </summary>
        static float Selection(Play play, string path) => Chip(play, path).SelectionImage.color.a;

        /// <summary>Clicks open pairs until none is left.</summary>
        static void Clear(Play play)
        {
            for (var pair = Open(play); pair != null; pair = Open(play))
            {
                foreach (var chip in pair)
                    play.Do("click /Board/" + chip.transform.parent.name + "/" + chip.name);
                // Half a second lets the matched pair leave before the next search.
                play.Do("wait 0.5");
            }
        }

        /// <summary>
        /// Groups the active chips by type and takes the first two of any type that has a match.
        /// With no such pair, FirstOrDefault returns null, which ends Clear's loop.
        /// </summary>
        static MajongChip[] Open(Play play) =>
            Chips(play).Where(c => c.IsActive).GroupBy(c => c.Type).Where(g => g.Count() > 1).Select(g => g.Take(2).ToArray()).FirstOrDefault();

        [Theory]
        [InlineData(0, 3)]
        [InlineData(65, 2)]
        public void ClearingTheBoardShowsTheMedalsOfTheTimeAndSavesThem(int wait, int medals)
        {
            using var play = Level();
            play.Do("wait " + wait);
            Clear(play);
            Assert.Empty(Chips(play));
            // Clearing the last pair sets the controller's Pause before the result appears.
            Assert.True(play.Find("/Canvas").GetComponent<MajongController>().Pause);
            play.Do("wait 4");
            Assert.Equal("title \"Bonus 1. The Tile Garden\" active", play.Show("/Canvas/LevelResult/all/Content/title"));
            // Time trace: 3 s of loading, then the wait, then six pairs at 0.5 s each give wait +
            // 6 s in total. Integer division by 60 gives the minutes: 0 for wait 0, and 1 for 71
            // s.
            Assert.StartsWith("time \"Time: " + (wait + 6) / 60 + ":", play.Show("/Canvas/LevelResult/all/Content/time"));
            // The panel holds one Image per medal: 3 at 6 s, 2 at 71 s.
            Assert.Equal(medals, play.Find("/Canvas/LevelResult/all/Content/medals").GetComponentsInChildren<UnityEngine.UI.Image>().Length);
            Assert.Equal("level1001_medal = " + medals, play.Do("prop level1001_medal"));
            play.Do("click /Canvas/LevelResult/all/Content/continue_button");
            Assert.Equal("MapScene", game.SceneManager.Instance.next_scene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AChipIsFreeWithNothingOnItAndAFreeSide()
        {
            using var play = Level();
            // A sits on the edge and is free. Layer 0's B lies under layer 1's B, which has
            // nothing on it and a free side.
            Assert.True(Chip(play, "0/Chip0").IsActive);
            Assert.False(Chip(play, "0/Chip1").IsActive);
            Assert.True(Chip(play, "1/Chip1").IsActive);
            // E and H, both type 3, are matched away, yet F stays blocked while layer 1 still
            // covers it.
            Click(play, "0/Chip4", "0/Chip7");
            Assert.False(Chip(play, "0/Chip5").IsActive);
            // Matching layer 1's two type 6 chips uncovers F, whose E side is now empty.
            Click(play, "1/Chip2", "1/Chip5");
            Assert.True(Chip(play, "0/Chip5").IsActive);
        }

        [Fact]
        public void ASecondChipOfAnotherTypeTakesTheSelection()
        {
            using var play = Level();
            // A is type 1 and D is type 2, so there is no match; the selection moves to D and all
            // 12 chips remain.
            Click(play, "0/Chip0");
            play.Do("wait 0.5");
            Click(play, "0/Chip3");
            play.Do("wait 0.5");
            Assert.Equal(0, Selection(play, "0/Chip0"));
            Assert.Equal(1, Selection(play, "0/Chip3"));
            Assert.Equal(12, Chips(play).Length);
        }

        [Fact]
        public void ABlockedChipFlashesRedAndStays()
        {
            using var play = Level();
            // Clears layer 1's type 5 and type 6 pairs, selects A, then clicks B, which is held
            // between A and C.
            Click(play, "1/Chip1", "1/Chip6", "1/Chip2", "1/Chip5", "0/Chip0", "0/Chip1");
            play.Do("frames 3");
            var color = Chip(play, "0/Chip1").SelectionImage.color;
            // A few frames later B shows a red flash: visible alpha with low green.
            Assert.True(color.a > 0 && color.g < 0.5f);
            play.Do("wait 1");
            // Once the flash fades, A is still selected and the 8 layer-0 chips remain.
            Assert.Equal(0, Selection(play, "0/Chip1"));
            Assert.Equal(1, Selection(play, "0/Chip0"));
            Assert.Equal(8, Chips(play).Length);
        }

        [Fact]
        public void AShuffleKeepsTheChipsAndOpensAPair()
        {
            using var play = Level();
            var before = Chips(play).Select(c => c.Type).ToArray();
            play.Do("click /Canvas/shuffle_button", "wait 1");
            var after = Chips(play).Select(c => c.Type).ToArray();
            // The order of types changes while the sorted types match, so no chip is added or
            // lost.
            Assert.NotEqual(before, after);
            Assert.Equal(before.OrderBy(t => t), after.OrderBy(t => t));
            Assert.NotNull(Open(play));
        }

        /// <summary>With this seed the shuffle leaves the last two chips stacked, so one chip is open.</summary>
        [Fact]
        public void AShuffledBoardEndingInOneOpenChipStillReachesTheResult()
        {
            using var play = Level();
            // Seeding Unity's random generator fixes the outcome of the shuffle.
            UnityEngine.Random.InitState(1);
            play.Do("click /Canvas/shuffle_button", "wait 1");
            Clear(play);
            play.Do("wait 3");
            Assert.True(Chip(play, "0/Chip8").IsCompleted);
            // The open chip the spare took over leaves the board like any completed one.
            Assert.False(play.Find("/Board/Layer1/Chip1").activeSelf);
            Assert.True(play.Find("/Canvas/LevelResult").activeSelf);
            Assert.Equal("level1001_medal = 3", play.Do("prop level1001_medal"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheMenuPausesTheClockAndTheBoard()
        {
            using var play = Level();
            var timer = play.Find("/Canvas").GetComponent<MajongTimer>();
            play.Do("click /Canvas/menu_button", "wait 1");
            // The clock is read after the menu has opened. Two seconds later it is unchanged, and
            // the chip click has left no selection.
            float time = timer.FullTime;
            Click(play, "0/Chip0");
            play.Do("wait 2");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(time, timer.FullTime);
            Assert.Equal(0, Selection(play, "0/Chip0"));
            play.Do("click /Canvas/InGameMenu/resume_button", "wait 1");
            Assert.False(play.Find("/Canvas/InGameMenu").activeSelf);
            // After resume the clock runs again.
            Assert.True(timer.FullTime > time);
        }

        [Theory]
        [InlineData("restart_button", "level_1001")]
        [InlineData("map_button", "MapScene")]
        public void TheMenuLeavesTheLevel(string button, string scene)
        {
            using var play = Level();
            play.Do("click /Canvas/menu_button", "click /Canvas/InGameMenu/" + button);
            Assert.Equal(scene, game.SceneManager.Instance.next_scene);
            // Both buttons store MapScene under AfterCartooneScene, the restart included.
            Assert.Equal("AfterCartooneScene = MapScene", play.Do("string AfterCartooneScene"));
        }
    }
}
