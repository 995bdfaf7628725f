/*
 * Drives level_1 end to end through a scripted Play run. Each test builds a run with Level or
 * Playing, which set the profile's difficulty and stored medal before loading the scene. It then
 * issues text commands (load, click, rclick, hover, leave, wait, frames, res) and reads back UI
 * text, activity flags and singleton state such as CLevelTiming.Instance and
 * CLevelController.Instance. Until covers timed effects by stepping single frames until a
 * condition holds. Playing skips the briefing before pressing play, since Level returns with the
 * briefing still on screen.
 */
using System.Linq;
using game;
using Host;
using Interactable;
using UnityEngine;
using Xunit;
using Image = UnityEngine.UI.Image;

namespace Game.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Path prefix of the briefing and closing dialogue panel, joined with child names such as
        /// next, skip and LeftReplica.
        /// </summary>
        const string Dialog = "/LevelCanvas/DialogPanel/";

        /// <summary>level_1 loaded for a new profile, its briefing on screen.</summary>
        static Play Level(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL, int medal = 0)
        {
            var play = new Play().WithPlayer();
            // Both are written before the load, so the level starts with this difficulty and this
            // stored level1_medal, which the result later compares against.
            ProfileManager.CurrentProfileDifficulty = difficulty;
            ProfileManager.SetProperty("level1_medal", medal);
            // The two seconds give the scene time to open its briefing dialogue.
            play.Do("load level_1", "wait 2");
            return play;
        }

        static Play Playing(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL, int medal = 0)
        {
            var play = Level(difficulty, medal);
            // Skips the rest of the briefing and presses play, so the clock is running when the
            // run is returned.
            play.Do("click " + Dialog + "skip", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        /// <summary>
        /// Counts go in LevelKit.Base order, so Res(12, 3) asks for 12 food and 3 wood; the deficit
        /// test at the end reads them back in that order.
        /// </summary>
        static ResourceList Res(params int[] counts) => new ResourceList(counts);

        static string Text(Play play, string path) => play.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        static bool Active(Play play, string path) => play.Find(path).activeInHierarchy;

        /// <summary>
        /// Null while no income pile exists. Unity's Object bool conversion lets Until(() =&gt;
        /// Pile) wait for one to appear and !Pile wait for it to be destroyed.
        /// </summary>
        static GetIncomController Pile => Object.FindObjectOfType<GetIncomController>();

        /// <summary>Steps frames until the condition holds, for at most the given seconds.</summary>
        static void Until(Play play, System.Func<bool> done, float seconds = 10)
        {
            // Steps at most seconds * 30 single frames, so the default 10 gives 300 steps, and
            // stops early once done holds.
            for (int i = 0; i < seconds * 30 && !done(); i++)
                play.Do("frames 1");
            // Checks again after the loop so that a timeout fails the test instead of returning
            // silently.
            Assert.True(done());
        }

        [Fact]
        public void TheBriefingShowsItsLinesOnClicksThenTheGoalsWhileTimeIsPaused()
        {
            using var play = Level();
            Assert.Equal("Welcome to the valley, Mayor. The road is open, but the castle lies in ruins.", Text(play, Dialog + "LeftReplica/root/Text"));
            play.Do("click " + Dialog + "next");
            Assert.Equal("Then we start with bread and timber. Send the workers to the farm.", Text(play, Dialog + "RightReplica/root/Text"));
            Assert.Equal("Mayor(Clone)", play.Find(Dialog + "RightReplica/speaker").transform.GetChild(0).name);
            Assert.False(Active(play, Dialog + "LeftReplica/root"));
            // The two further clicks page past the last line and close the dialogue, which brings
            // up the start panel.
            play.Do("click " + Dialog + "next", "click " + Dialog + "next");
            Assert.False(Active(play, Dialog));
            Assert.Equal("1. The First Road", Text(play, "/LevelCanvas/StartPanel/all/Content/Episode"));
            Assert.Equal("        Gather 4 tools", Text(play, "/LevelCanvas/StartPanel/all/Content/Goals/goal2"));
            // Five seconds on the start panel leave both the engine time scale and the level's
            // main timer at 0.
            play.Do("wait 5");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(0, CLevelTiming.Instance.game_main_timer);
            play.Do("click /LevelCanvas/StartPanel/play_button", "wait 1");
            Assert.False(Active(play, "/LevelCanvas/StartPanel"));
            // One second after play the timer reads about 1, so level time only counts from the
            // press.
            Assert.InRange(CLevelTiming.Instance.game_main_timer, 0.9f, 1.1f);
        }

        [Fact]
        public void AWorkerWalksToTheBuildingWorksAndItsIncomeJumpsThenFliesToTheCounter()
        {
            using var play = Playing();
            // Clicking an affordable building marks it with a check mark and sends exactly one
            // worker out of home.
            play.Do("click /farm", "wait 0.5");
            Assert.True(Active(play, "/farm/CheckMark(Clone)"));
            var worker = CUnitController.Instance.GetWorkers().Single(w => !w.IsInHome());
            // Animator layer 1 carries the Work state, which the worker reaches only after walking
            // to the farm.
            Until(play, () => worker.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(1).IsName("Work"));
            // Subtracting forward * z zeroes the worker's z, so only x and y are compared with
            // waypoint 4.
            Assert.Equal(CWaypoints.Instance.points[4].position, worker.transform.position - Vector3.forward * worker.transform.position.z);
            // leave then hover /farm reopens the bubble, whose progress bar is partly filled while
            // the job runs.
            play.Do("wait 1", "leave", "hover /farm");
            Assert.InRange(play.Find("/LevelCanvas/Bubble/Progress/Back/ProgressBar").GetComponent<Image>().fillAmount, 0.1f, 0.9f);
            Until(play, () => Pile);
            play.Do("wait 1");
            // The pile spawns at the farm, and one second later it has jumped between 0.1 and 1.5
            // units away from it.
            var jumped = Pile.transform.position - play.Find("/farm").transform.position;
            Assert.InRange(jumped.magnitude, 0.1f, 1.5f);
            // A scale below 1 marks the pile shrinking on its flight, and the counter still shows
            // the old 10 food at that point.
            Until(play, () => Pile.transform.localScale.x < 1);
            Assert.Equal("10", Text(play, "/LevelCanvas/InterfacePanel/food_res"));
            // Food reaches 20 only once the pile is gone, so the counter updates on arrival; the 2
            // s bound keeps that flight short.
            Until(play, () => !Pile, 2);
            Assert.Equal("20", Text(play, "/LevelCanvas/InterfacePanel/food_res"));
            play.Do("wait 3");
            Assert.True(worker.IsInHome());

            // The first workshop job opens the story scroll at 10 s, which pauses the game, so the
            // scroll is closed before the second job. Each workshop job takes 5 food (see the
            // cancel test), which brings food from 20 to 10.
            play.Do("click /workshop", "wait 10", "click /LevelCanvas/scroll_panel/close", "click /workshop", "wait 14");
            // res prints every player resource on one line.
            Assert.Equal("food_res=10 wood_res=10 stone_res=0 gold_res=0 iron_res=0 tools=2", play.Do("res"));
            Assert.Equal("tools", play.Find("/LevelCanvas/InterfacePanel/Inventory/slot1/icon").GetComponent<Image>().sprite.name);
            Assert.Equal("2", Text(play, "/LevelCanvas/InterfacePanel/Inventory/slot1/count"));
        }

        /// <summary>The farm's point 4 lies 0.8 below it, so a two-worker job stands its workers 0.25 to each side.</summary>
        [Fact]
        public void TheWorkersOfATwoWorkerJobStandSideBySide()
        {
            using var play = Playing();
            // Appending a copy of the first required-worker entry turns the farm's first state
            // into a two-worker job.
            var required = play.Find("/farm").GetComponent<StateController>().GetStates[0].RequiredWorkers;
            required.Add(required[0]);
            play.Do("click /farm");
            Until(play, () => play.Find("/farm").GetComponent<InteractableObject>().IsWorkInProgress);
            var xs = CUnitController.Instance.GetWorkers().Select(w => w.transform.position.x).OrderBy(x => x);
            // Positions are rounded to 3 places; the pair centres on x = -3, which is point 4's x.
            Assert.Equal(new[] { -3.25f, -2.75f }, xs.Select(x => (float)System.Math.Round(x, 3)));
        }

        /// <summary>A walker sent on, then paused and resumed in the same frame, and a stop from another building's job change nothing.</summary>
        [Fact]
        public void AWalkingWorkerKeepsItsTaskThroughAStrayStopAndAPauseBeforeItsFirstPoint()
        {
            using var play = Playing();
            play.Do("click /farm", "wait 0.5");
            var worker = CUnitController.Instance.GetWorkers().Single(w => !w.IsInHome());
            // The target is kept so the final assert can show that it survived the stray calls.
            var farm = worker.GetTarget();
            // The stop names the workshop's controller, not the farm the worker is heading to, and
            // must leave the task untouched.
            worker.StopWorking(play.Find("/workshop").GetComponent<WorkerController>());
            // A fresh MoveTo toward point 4, followed by a pause and a resume in the same frame,
            // all before the worker reaches its first point.
            worker.MoveTo(CWaypoints.Instance.points[4]);
            worker.PauseMove(true);
            worker.PauseMove(false);
            Until(play, () => farm.IsWorkInProgress);
            Assert.Equal(farm, worker.GetTarget());
        }

        [Fact]
        public void TooFewResourcesShowTheDeficitAndSendNoWorkerAndARightClickCancelsAJob()
        {
            using var play = Playing();
            play.Do("click /castle", "wait 0.5");
            // The castle costs 7 food and 14 wood. With 10 food and no wood, only wood is short,
            // so the first deficit slot shows the whole 14.
            Assert.Equal("wood_res", play.Find("/LevelCanvas/Bubble/NeedRowDeficit/icon1").GetComponent<Image>().sprite.name);
            Assert.Equal("14", Text(play, "/LevelCanvas/Bubble/NeedRowDeficit/count1"));
            Assert.False(Active(play, "/castle/CheckMark(Clone)"));
            // No worker leaves home for a job the player cannot afford.
            Assert.All(CUnitController.Instance.GetWorkers(), w => Assert.True(w.IsInHome()));

            // The workshop job takes its 5 food at once, so 10 drops to 5.
            play.Do("click /workshop", "wait 0.5");
            Assert.Equal("5", Text(play, "/LevelCanvas/InterfacePanel/food_res"));
            // A right-click cancels the job and refunds the 5 food, and within 3 s the worker is
            // home and free.
            play.Do("rclick /workshop", "wait 3");
            Assert.Equal("10", Text(play, "/LevelCanvas/InterfacePanel/food_res"));
            Assert.False(Active(play, "/workshop/CheckMark(Clone)"));
            Assert.All(CUnitController.Instance.GetWorkers(), w => Assert.True(w.IsInHome() && w.IsFreeState()));
        }

        [Fact]
        public void MeetingTheGoalsEndsTheLevelWithItsDialogueThenTheResultAndSavesTheMedal()
        {
            using var play = Playing();
            // Farm and workshop jobs, with the scroll closed in between, meet the tools goal
            // (objective2) but not the castle goal.
            play.Do("click /farm", "click /workshop", "wait 14", "click /LevelCanvas/scroll_panel/close",
                "click /workshop", "wait 14", "click /workshop", "click /farm", "wait 15");
            Assert.False(Active(play, "/LevelCanvas/Objectives/objective1/tick"));
            Assert.True(Active(play, "/LevelCanvas/Objectives/objective2/tick"));
            // The castle job completes objective1, and the level ends with its closing dialogue.
            play.Do("click /castle", "wait 12");
            Assert.True(Active(play, "/LevelCanvas/Objectives/objective1/tick"));
            Assert.Equal("The castle stands again. The valley is ours to build.", Text(play, Dialog + "LeftReplica/root/Text"));
            Assert.False(play.Find("/castle").GetComponent<Collider2D>().enabled);
            // After the dialogue and the play button, the result panel is still hidden at 2.5 s
            // and is shown by 3.1 s.
            play.Do("click " + Dialog + "next", "click /LevelCanvas/StartPanel/play_button", "wait 2.5");
            Assert.False(Active(play, "/LevelCanvas/ResultPanel"));
            play.Do("wait 0.6");
            Assert.Equal("1. The First Road", Text(play, "/LevelCanvas/ResultPanel/all/Content/title"));
            Assert.Matches(@"^Time: 0:[34]\d$", Text(play, "/LevelCanvas/ResultPanel/all/Content/time_text"));
            // The profile is reloaded before reading, so the check shows that the medal survives a
            // profile load.
            ProfileManager.LoadProfile("Tester");
            Assert.Equal(3, ProfileManager.GetProperty("level1_medal"));
            play.Do("wait 2");
            // The third medal appears on the panel only after a further 2 s.
            Assert.True(Active(play, "/LevelCanvas/ResultPanel/all/Content/medals/medal_3"));
            // Errors must stay empty for the whole run.
            Assert.Equal("", play.Errors);
        }

        /// <summary>Finishing saves the better of the old and the new medal, and at least one.</summary>
        [Theory]
        [InlineData(1, 140, 2)]
        [InlineData(3, 140, 3)]
        [InlineData(0, 280, 1)]
        public void TheResultKeepsTheBetterMedal(int old, int seconds, int saved)
        {
            // Worked rows: old 1 at 140 s is past the 135 s gold limit and earns silver, so 2 is
            // saved. Old 3 keeps 3. Old 0 at 280 s is past 135 + 80 + 60 = 275 s and earns 0, yet
            // 1 is saved.
            using var play = Playing(medal: old);
            play.Do("wait " + seconds);
            // Forces completion without meeting the goals.
            CLevelController.Instance.SetLevelComplete();
            // One second lets the closing dialogue open before it is paged through and play is
            // pressed.
            play.Do("wait 1", "click " + Dialog + "next", "click /LevelCanvas/StartPanel/play_button", "wait 3.5");
            Assert.True(Active(play, "/LevelCanvas/ResultPanel"));
            Assert.Equal(saved, ProfileManager.GetProperty("level1_medal"));
        }

        [Fact]
        public void ASlowRunLosesAMedalAtEachStepAndEasyHasNoTimer()
        {
            using var play = Playing();
            // The time skill gives 15 s more: gold is lost at 120 + 15 s, then 80 s, then 60 s.
            play.Do("wait 134");
            // At 134 s the run still holds gold; at 136 s it is past 135, so it holds silver and
            // the gold mark on the timer hides.
            Assert.Equal(3, CLevelTiming.Instance.medal);
            play.Do("wait 2");
            Assert.Equal(2, CLevelTiming.Instance.medal);
            Assert.False(Active(play, "/TopBar/Timer/gold"));
            // 216 s passes 135 + 80 = 215 s, so the medal drops to bronze.
            play.Do("wait 80");
            Assert.Equal(1, CLevelTiming.Instance.medal);
            // 276 s passes 275 s, so no medal is left and the bronze mark hides.
            play.Do("wait 60");
            Assert.Equal(0, CLevelTiming.Instance.medal);
            Assert.False(Active(play, "/TopBar/Timer/bronze"));

            // A second run on easy shows the no-timer background. After 140 s its medal is still
            // 3, although the main timer keeps counting.
            using var easy = Playing(DIFFICULTY_NAMES.EASY);
            Assert.False(Active(easy, "/TopBar/bg_top_timer"));
            Assert.True(Active(easy, "/TopBar/bg_top_no_timer"));
            Assert.False(Active(easy, "/TopBar/Timer/gold"));
            easy.Do("wait 140");
            Assert.Equal(3, CLevelTiming.Instance.medal);
            Assert.InRange(CLevelTiming.Instance.game_main_timer, 139, 141);
        }

        [Fact]
        public void HardLevelsHaveTheirOwnGoldTime()
        {
            using var play = Playing(DIFFICULTY_NAMES.HARD);
            // The medal is gold at 114 s and silver at 116 s, so hard's gold limit lies between
            // them, below normal's 135 s.
            play.Do("wait 114");
            Assert.Equal(3, CLevelTiming.Instance.medal);
            play.Do("wait 2");
            Assert.Equal(2, CLevelTiming.Instance.medal);
        }

        [Fact]
        public void TheMenuPausesTheGameAndItsSoundsAndAsksBeforeLeaving()
        {
            using var play = Playing();
            // The farm click starts the bubble_click sound. Opening the menu sets the time scale
            // to 0 and pauses that sound.
            play.Do("click /farm", "click /LevelCanvas/InterfacePanel/menu_button");
            var click = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip && a.clip.name == "bubble_click");
            Assert.Equal(0, Time.timeScale);
            Assert.False(click.isPlaying);
            // Continue restores scale 1, and the paused sound plays again.
            play.Do("click /LevelCanvas/InGameMenu/continue");
            Assert.Equal(1, Time.timeScale);
            Assert.True(click.isPlaying);
            // MapScene in the menu first asks for confirmation. Yes sets next_scene and stores
            // MapScene under AfterCartooneScene.
            play.Do("click /LevelCanvas/InterfacePanel/menu_button", "click /LevelCanvas/InGameMenu/MapScene");
            Assert.Equal("Leave the level for the map?", Text(play, "/LevelCanvas/InGameMenu/all/simple_panel/title"));
            play.Do("click /LevelCanvas/InGameMenu/all/simple_panel/yes_button");
            Assert.Equal("MapScene", game.SceneManager.Instance.next_scene);
            Assert.Equal("MapScene", ProfileManager.GetString("AfterCartooneScene", ""));
        }

        [Theory]
        [InlineData("/LevelCanvas/ResultPanel/continue_button", "MapScene")]
        [InlineData("/LevelCanvas/ResultPanel/Restart", "level_1")]
        [InlineData("/LevelCanvas/simple_panel/yes_button", "MapScene")]
        public void TheResultButtonsMoveOn(string button, string scene)
        {
            using var play = Playing();
            CLevelController.Instance.SetLevelComplete();
            play.Do("wait 1", "click " + Dialog + "next", "click /LevelCanvas/StartPanel/play_button", "wait 3.5");
            // The confirm panel exists only after the result's own MapScene button has been
            // clicked.
            if (button.Contains("simple_panel"))
                play.Do("click /LevelCanvas/ResultPanel/MapScene");
            play.Do("click " + button, "wait 2");
            Assert.Equal(scene, game.SceneManager.Instance.next_scene);
            if (scene == "level_1")
                Assert.Equal(scene, play.Scene);
        }

        [Fact]
        public void TheLevelAppliesItsSkillsOnceAtTheStart()
        {
            using var play = Playing();
            var castle = play.Find("/castle").GetComponent<StateController>().GetStates[0].Price.Resources;
            // The castle costs 7 food and 14 wood after the skills apply. The externalChangedTime
            // of -15 is the 15 s extra that the slow-run test counts on.
            Assert.Equal((7, 14), (castle[LevelKit.Base[0]], castle[LevelKit.Base[1]]));
            Assert.Equal(-15, CLevelTiming.Instance.externalChangedTime);
        }

        [Fact]
        public void AStoryScrollOpensWithItsTextAndPausesUntilClosed()
        {
            using var play = Playing();
            // The first workshop job opens the story scroll about 10 s in.
            play.Do("click /workshop", "wait 10");
            Assert.True(Active(play, "/LevelCanvas/scroll_panel"));
            Assert.StartsWith("Under the workbench", Text(play, "/LevelCanvas/scroll_panel/Text"));
            Assert.Equal("Scroll_level_1", play.Find("/LevelCanvas/scroll_panel/Image").GetComponent<Image>().sprite.name);
            Assert.Equal(0, Time.timeScale);
            play.Do("click /LevelCanvas/scroll_panel/close");
            Assert.False(Active(play, "/LevelCanvas/scroll_panel"));
            Assert.Equal(1, Time.timeScale);
        }

        /// <summary>The level holds 10 food; a price is paid whole or not at all, never adding.</summary>
        [Theory]
        [InlineData(new[] { 4 }, true, 6, 0)]
        [InlineData(new[] { 11 }, false, 10, -1)]
        [InlineData(new[] { -5 }, true, 10, 0)]
        public void APriceIsPaidWholeOrNotAtAll(int[] price, bool paid, int food, int foodDeficit)
        {
            using var play = Playing();
            var level = CLevelController.Instance;
            // Worked rows: 4 food is paid, taking food from 10 to 6. 11 food is refused with a -1
            // deficit and nothing taken. -5 is accepted, but food stays at 10.
            Assert.Equal(paid, level.EnoughResources(Res(price)));
            Assert.Equal(foodDeficit, level.GetResourcesDeficit(Res(price))[LevelKit.Base[0]]);
            Assert.Equal(paid, level.PayPrice(Res(price)));
            Assert.Equal(food, level.PlayersResources[LevelKit.Base[0]]);
            // The interface counter must match the stored amount.
            Assert.Equal(food.ToString(), Text(play, "/LevelCanvas/InterfacePanel/food_res"));
        }

        [Fact]
        public void TheDeficitHoldsOnlyShortfallsAndAnUnheldResourceIsNotEnough()
        {
            using var play = Playing();
            var level = CLevelController.Instance;
            var tools = Kit.Sprite("tools");
            // Asks for 12 food, 3 wood and 2 tools against 10 food and none of the rest, which
            // gives shortfalls of -2, -3 and -2 and 0 for the others.
            var deficit = level.GetResourcesDeficit(Res(12, 3) + LevelKit.Res(tools, 2));
            Assert.Equal(new[] { -2, -3, 0, 0, 0, -2 }, LevelKit.Base.Append(tools).Select(s => deficit[s]));
            // Tools are not held at all, so even one tool is not enough, while asking for zero is.
            Assert.False(level.EnoughResources(LevelKit.Res(tools, 1)));
            Assert.True(level.EnoughResources(LevelKit.Res(tools, 0)));
        }
    }
}
