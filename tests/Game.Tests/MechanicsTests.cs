/*
 * Plays level_2 for a new profile and checks the in-level mechanics: the hover bubble and its
 * rows, the plot's building panel, worker crew slots, the clicked tree, houses and the dock, the
 * bridge with its chests, the puzzle piece, the market fair, chains, limiters and income bonuses.
 * Playing loads the level, skips its dialog and presses play; tests then drive it with Play
 * commands and read resources through CLevelController. Probe builds a test object into the
 * running level with chosen states and extra components, then starts it as the level does. Until
 * polls frame by frame, and NextPile compares the set of resource piles before and after to find
 * the newly dropped one.
 */
using System;
using System.Linq;
using game;
using Host;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The mechanics a player uses inside a level, played on level_2.</summary>
    public class MechanicsTests
    {
        /// <summary>
        /// Root path of the hover bubble; tests add row names to it.
        /// </summary>
        const string B = "/LevelCanvas/Bubble/";

        /// <summary>level_2 running for a new profile, past its briefing.</summary>
        static Play Playing(int firstPuzzle = 0)
        {
            var play = new Play().WithPlayer();
            // The first_puzzle property is written before the load, so the level reads it. With 0
            // the next puzzle piece counts as the first one found, and its panel shows first_text.
            ProfileManager.SetProperty("first_puzzle", firstPuzzle);
            // The dialog panel is skipped before play because the briefing comes first in level_2.
            play.Do("load level_2", "wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        static T Get<T>(Play play, string path) => play.Find(path).GetComponent<T>();

        static string Text(Play play, string path) => Get<Text>(play, path).text;

        static bool Active(Play play, string path) => play.Find(path).activeInHierarchy;

        /// <summary>
        /// Player's count of a base resource. Index 0 is food and index 3 is gold, matching the
        /// order of the res dump.
        /// </summary>
        static int Res(int i) => CLevelController.Instance.PlayersResources[LevelKit.Base[i]];

        /// <summary>
        /// The worker label reads as available/total, for example "3/3".
        /// </summary>
        static string Workers(Play play) => Text(play, "/WorkerCount/WorkerCountText");

        /// <summary>
        /// The bubble's z is −25 while shown and −100 while hidden, and the tests check visibility
        /// through it.
        /// </summary>
        static float BubbleZ(Play play) => play.Find(B).transform.position.z;

        /// <summary>The row's shown counts, each with its colour.</summary>
        static string[] Row(Play play, string row) =>
            play.Find(B + row).GetComponentsInChildren<Text>().Skip(1).Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text + (t.color == Color.red ? " red" : "")).ToArray();

        static GetIncomController[] Piles() => Object.FindObjectsOfType<GetIncomController>();

        /// <summary>
        /// Amount of s in the pile's current income.
        /// </summary>
        static int Amount(GetIncomController pile, Sprite s) => pile.GetComponent<StateController>().CurrentState.Incom.Resources[s];

        /// <summary>
        /// Same as the level_3 helper, with a shorter default: 10 seconds is 300 frames.
        /// </summary>
        static void Until(Play play, Func<bool> done, float seconds = 10)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++)
                play.Do("frames 1");
            Assert.True(done());
        }

        /// <summary>Waits for the next pile dropped after now and returns its amount.</summary>
        static int NextPile(Play play, Sprite s)
        {
            // Piles already on the ground are noted first, so only one dropped after this call
            // counts; if several appear, the first found is used.
            var before = Piles();
            Until(play, () => Piles().Except(before).Any());
            return Amount(Piles().Except(before).First(), s);
        }

        [Fact]
        public void HoverShowsTheBubbleColouredByWhatThePlayerHoldsAndLeavingHidesIt()
        {
            using var play = Playing();
            play.Do("hover /bridge", "wait 0.3");
            Assert.Equal("Bridge", Text(play, B + "Title"));
            Assert.Equal("bridge_lock", Get<Image>(play, B + "Picture").sprite.name);
            // The bridge needs 20, 10 and 2, and the last is red because the player holds too few.
            Assert.Equal(new[] { "20", "10", "2 red" }, Row(play, "NeedRow"));
            Assert.Equal(-25, BubbleZ(play));
            // Costs and the house's icon follow what the player holds.
            var icon = Get<SpriteRenderer>(play, "/house/icon");
            // With 25 food taken, the player has less than the 20 needed, so that cost turns red
            // and the house icon fades to half alpha. Putting the 25 back restores both at once.
            CLevelController.Instance.PayPrice(LevelKit.Res(0, 25));
            Assert.Equal("20 red", Row(play, "NeedRow")[0]);
            Assert.Equal(new Color(1, 1, 1, 0.5f), icon.color);
            CLevelController.Instance.AddResource(LevelKit.Res(0, 25));
            Assert.Equal("20", Row(play, "NeedRow")[0]);
            Assert.Equal(Color.white, icon.color);
            play.Do("leave");
            // Leaving hides the bubble.
            Assert.Equal(-100, BubbleZ(play));

            // The house tells the workers it gives now and after its next stage.
            play.Do("hover /house", "wait 0.3");
            // The unbuilt house has no Now row; its After row shows the 1 worker it gives.
            Assert.False(Active(play, B + "NowRow"));
            Assert.Equal(new[] { "1" }, Row(play, "AfterRow"));
            play.Do("click /house");
            // While building, the icon is build_big with a timebar. After stage 1 it becomes
            // upgrade_small, and the rows read now 1, after 2 with the settler icon.
            Until(play, () => icon.sprite.name == "build_big");
            Assert.True(Active(play, "/house/icon/timebar"));
            Until(play, () => Get<StateController>(play, "/house").currentStateIndex == 1);
            Assert.Equal("upgrade_small", icon.sprite.name);
            play.Do("leave", "hover /house", "wait 0.3");
            Assert.Equal(new[] { "1" }, Row(play, "NowRow"));
            Assert.Equal(new[] { "2" }, Row(play, "AfterRow"));
            Assert.Equal("settler", Get<Image>(play, B + "AfterRow/icon1").sprite.name);
        }

        [Fact]
        public void ThePlotOpensTheBuildingPanelAndBuildsTheChoice()
        {
            using var play = Playing();
            play.Do("hover /plot", "wait 0.3");
            Assert.Equal(new[] { "An empty plot by the road." }, Row(play, "NowRowText"));
            play.Do("click /plot");
            var panel = play.Find("/LevelCanvas/BuildingPanel").transform;
            // The panel opens within 0.01 of (0, 2.4, -10).
            Assert.InRange(Vector3.Distance(panel.position, new Vector3(0, 2.4f, -10)), 0, 0.01f);
            // GetComponentsInChildren includes the button's own Image, so index 1 is the icon
            // inside it.
            Assert.Equal(new[] { "food_res", "gold_res", "iron_res" }, panel.GetComponentsInChildren<Button>().Select(b => b.GetComponentsInChildren<Image>()[1].sprite.name));
            // A food bonus shows on the mill's income once, however often its button is hovered.
            CLevelController.Instance.AddBonusIncomeResourcePercent(LevelKit.Base[0], 50);
            for (int i = 0; i < 2; i++)
            {
                play.Do("leave", "hover /LevelCanvas/BuildingPanel/choice1", "frames 2");
                Assert.Equal(new[] { "15" }, Row(play, "IncomeRow"));
            }
            play.Do("hover /LevelCanvas/BuildingPanel/choice2", "frames 2");
            Assert.Equal("Post Office", Text(play, B + "Title"));
            Assert.Equal(-25, BubbleZ(play));
            // Choosing moves the panel off to x = −20 and pays the price at once, leaving 20 wood.
            // The plot becomes a worker target.
            play.Do("click /LevelCanvas/BuildingPanel/choice2", "wait 0.5");
            Assert.Equal(-20, panel.position.x);
            Assert.Equal(20, Res(1));
            Assert.True(Get<WorkerController>(play, "/plot").IsWorkTarget);
            // The post office yields 15 gold within 20 seconds, after which the plot's income is
            // all zero and its uses sprite reads uses_1.
            Until(play, () => Res(3) == 15, 20);
            Assert.DoesNotContain(Get<StateController>(play, "/plot").CurrentState.Incom.Resources, r => r.Value != 0);
            Assert.Equal("uses_1", Get<SpriteRenderer>(play, "/plot/uses").sprite.name);
            // The post office's mail bonus shows the house's mail.
            play.Do("leave", "hover /house", "wait 0.3");
            // The house's After row now also lists the mail bonus next to its worker.
            Assert.Equal(new[] { "1", "1" }, Row(play, "AfterRow"));
            Assert.Equal("mail", Get<Image>(play, B + "AfterRow/icon2").sprite.name);
        }

        [Fact]
        public void TheTradersSkillLeavesTheChoicesOfAPlotNotNamedMarket()
        {
            using var play = new Play().WithPlayer();
            // Only loads the level, without pressing play, so the skill is added before the level
            // starts.
            play.Do("load level_2");
            Until(play, () => play.Scene == "level_2");
            CLevelConfig.Instance.skills.Add(new Skill { type = SkillType.bonus_trader });
            play.Do("frames 1");
            // After one frame, the plot's first case still costs 10 wood.
            Assert.Equal(10, Get<MultipleStateChoice>(play, "/plot").Cases[0].Price.Resources[LevelKit.Base[1]]);
        }

        [Fact]
        public void ACrewSlotCallsAWorkerWhoStaysAndEachWorkerAddsToTheIncome()
        {
            using var play = Playing();
            var wood = LevelKit.Base[1];
            // Index i + 1 skips the SpriteRenderer on the image object itself, because
            // GetComponentsInChildren includes it.
            SpriteRenderer Icon(int i) => play.Find("/sawmill/image").GetComponentsInChildren<SpriteRenderer>()[i + 1];
            // Clicking a slot hides the bubble and shows the slot's icon.
            play.Do("hover /sawmill", "wait 0.3", "click /sawmill/image/WorkerIcon", "frames 2");
            Assert.Equal(-100, BubbleZ(play));
            Assert.True(Icon(0).enabled);
            // The smithy adds a slot and makes every worker faster.
            play.Do("click /plot", "click /LevelCanvas/BuildingPanel/choice3");
            // The icon reaches full alpha once the worker is there; the smithy build has taken one
            // worker, leaving "2/3".
            Until(play, () => Icon(0).color.a == 1);
            Assert.Equal("2/3", Workers(play));
            // One worker yields a 5-wood pile. Once the smithy adds a second slot, every worker's
            // private run_speed is 2.5.
            Assert.Equal(5, NextPile(play, wood));
            Until(play, () => play.Find("/sawmill/image").transform.childCount == 2, 15);
            Assert.All(CUnitController.Instance.GetWorkers(), w => Assert.Equal(2.5f, (float)Kit.Get(w, "run_speed")));
            play.Do("click /sawmill/image/WorkerIcon(Clone)");
            Until(play, () => Icon(1).color.a == 1);
            play.Do("wait 0.6");
            // Two workers yield a 10-wood pile.
            Assert.Equal(10, NextPile(play, wood));
            // A click on a working slot sends the last worker home.
            play.Do("click /sawmill/image/WorkerIcon", "frames 2");
            // Clicking the working first slot empties the last slot, not the first.
            Assert.Equal((1f, 0f), (Icon(0).color.a, Icon(1).color.a));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void TheTreeIsShakenByClicksTheFirstPaysAndTheFifthCompletesIt()
        {
            using var play = Playing();
            play.Do("click /apple_tree");
            // The first click costs food (20 to 18) and plays the click effect. A click on the
            // image plays Shake.
            Assert.Equal(18, Res(0));
            Assert.True(Get<ParticleSystem>(play, "/apple_tree/ClickFX").isPlaying);
            play.Do("click /apple_tree/image");
            Assert.True(Get<Animator>(play, "/apple_tree/image").GetCurrentAnimatorStateInfo(0).IsName("Shake"));
            // After four clicks there is still no pile; the fifth drops one pile of 10 food.
            play.Do("click /apple_tree", "click /apple_tree", "wait 1");
            Assert.Empty(Piles());
            play.Do("click /apple_tree", "wait 1");
            Assert.Equal(10, Amount(Piles().Single(), LevelKit.Base[0]));
            // Six seconds later another click leaves food at 26.
            play.Do("wait 6", "click /apple_tree");
            Assert.Equal(26, Res(0));
        }

        [Fact]
        public void TheTreesBubbleIsHeldOffWhileItIsClickedAndShowsAgainOnceTheRoundIsDone()
        {
            using var play = Playing();
            // During the round, hovering again keeps the bubble hidden at −100.
            play.Do("click /apple_tree", "leave", "hover /apple_tree", "wait 0.3");
            Assert.Equal(-100, BubbleZ(play));
            // With the fifth click done, the bubble shows again at −25.
            play.Do("click /apple_tree", "click /apple_tree", "click /apple_tree", "click /apple_tree", "leave", "hover /apple_tree", "wait 0.3");
            Assert.Equal(-25, BubbleZ(play));
        }

        [Fact]
        public void TheHouseAndTheSettlerAddWorkersAndTheDockTakesThemAway()
        {
            using var play = Playing();
            var tent = Get<InteractionController>(play, "/tent");
            // The tent does not respond to clicks for its first 2 seconds.
            Assert.True(tent.IsInteractionDisabled);
            Assert.Equal("3/3", Workers(play));
            play.Do("wait 2");
            Assert.False(tent.IsInteractionDisabled);
            // The tent and house together take the workers from 3/3 to 5/5, and the house's next
            // stage makes it 6/6.
            play.Do("click /tent", "click /house", "wait 6");
            Assert.Equal("5/5", Workers(play));
            play.Do("click /house");
            Until(play, () => Workers(play) == "6/6", 12);
            // The level allows one upgrade of homes: the third stage is gone, its last one pays 5 gold more.
            var house = Get<StateController>(play, "/house");
            // With one home upgrade allowed, the house keeps 2 states, the last paying 5 gold, and
            // ends with no current state.
            Assert.Null(house.CurrentState);
            Assert.Equal(5, house.GetStates.Last().Incom.Resources[LevelKit.Base[3]]);
            Assert.Equal(2, house.GetStates.Count);

            // A click followed by a right click cancels the dock job, so the dock is no longer a
            // work target.
            play.Do("click /dock", "wait 0.5", "rclick /dock", "wait 1");
            Assert.False(Get<WorkerController>(play, "/dock").IsWorkTarget);
            // Each completed dock job takes a worker away, 5/5 then 4/4, and after that the dock
            // has no state.
            play.Do("click /dock", "wait 12");
            Assert.Equal("5/5", Workers(play));
            play.Do("click /dock", "wait 12", "click /dock");
            Assert.Equal("4/4", Workers(play));
            Assert.Null(Get<StateController>(play, "/dock").CurrentState);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void BubblesPastTheirLastTextsKeepShowingTheLastPair()
        {
            using var play = Playing();
            // Gives the house's bubble only two values, and moves the plot's bubble index past its
            // texts.
            Get<GiveHomeResourcesBubble>(play, "/house").Set("Values", new[] { 0, 1 });
            Get<GiveBubble>(play, "/plot").IndexUpdate(1);
            play.Do("click /house");
            Until(play, () => Get<StateController>(play, "/house").currentStateIndex == 1);
            // The house still shows 1 in its After row, and the plot still shows its last text
            // without errors.
            play.Do("leave", "hover /house", "wait 0.3");
            Assert.Equal(new[] { "1" }, Row(play, "AfterRow"));
            play.Do("leave", "hover /plot", "wait 0.3");
            Assert.Equal(new[] { "An empty plot by the road." }, Row(play, "NowRowText"));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void AStallShutWhenTheFairOpensIsShutAgainAfterIt()
        {
            using var play = Playing();
            var stall = Get<InteractionController>(play, "/market/stall");
            // The stall is shut by hand after starting the timer, so it is already shut when the
            // fair opens.
            play.Do("click /market/stall");
            stall.IsInteractionDisabled = true;
            play.Do("wait 16", "click /market/fair");
            Until(play, () => !Active(play, "/market/fair"));
            // After the fair runs, the stall is still shut.
            Assert.True(stall.IsInteractionDisabled);
        }

        [Fact]
        public void CancellingAJobWhoseSecondSlotFilledFirstSendsItsWorkerHome()
        {
            using var play = Playing();
            // Two-worker state named dig; its first slot is a click type, so only the second slot
            // calls a worker.
            var dig = LevelKit.State("dig", LevelKit.Res(), LevelKit.Res(), 2, 2);
            dig.RequiredWorkers[0] = new Interactable.RequiredWorker { workerType = E_PEOPLE_TYPE.E_CLICK };
            // Cycle index −1, with no extra components.
            Probe(-1, _ => { }, dig);
            play.Do("click /probe");
            Until(play, () => dig.RequiredWorkers[1].Worker != null);
            // Cancelling after the second slot filled sends that worker home: the slot is empty
            // and workers are back to 3/3.
            play.Do("rclick /probe", "wait 5");
            Assert.Null(dig.RequiredWorkers[1].Worker);
            Assert.Equal("3/3", Workers(play));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void TheBridgeStaysLockedUntilBothChestsGiveTheirBoltsAndItsRepairPaysThem()
        {
            using var play = Playing();
            Assert.Equal("0/2", Text(play, "/bridge/counter/Text"));
            // A click on the locked bridge spends nothing, leaving wood at 30 and gold at 10, and
            // the bubble's deficit row shows the bolt.
            play.Do("click /bridge", "wait 0.5");
            Assert.Equal((30, 10), (Res(1), Res(3)));
            Assert.Equal("bolt", Get<Image>(play, B + "NeedRowDeficit/icon1").sprite.name);
            // Once both chests have given their bolts, the counter hides and the icon, GoldFX and
            // Arrow show.
            play.Do("click /chest1", "click /chest2", "wait 14");
            Assert.False(Active(play, "/bridge/counter"));
            Assert.True(Active(play, "/bridge/icon") && Active(play, "/bridge/GoldFX") && Active(play, "/bridge/Arrow"));
            play.Do("click /bridge", "wait 0.5");
            // The res command dumps every resource; the repair has spent 20 food... wait, no: the
            // dump reads food 20, wood 10, gold 0 and bolts 0 after the repair is paid.
            Assert.Equal("food_res=20 wood_res=10 stone_res=0 gold_res=0 iron_res=0 bolt=0", play.Do("res"));
            // Twelve seconds later the build effects and fireworks play, and objective1 is ticked.
            play.Do("wait 12");
            Assert.False(Active(play, "/bridge/Arrow"));
            Assert.True(Active(play, "/bridge/fx-build-up"));
            Assert.True(Get<ParticleSystem>(play, "/bridge/fireworks_fx(Clone)").isPlaying);
            Assert.True(Active(play, "/LevelCanvas/Objectives/objective1/tick"));
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void ThePuzzlePieceIsSavedShowsItsPanelForFourSecondsAndStaysGone(int firstPuzzle, bool first)
        {
            using var play = Playing(firstPuzzle);
            play.Do("click /puzzle_piece");
            // The panel opens at once, and first_text shows only for the first puzzle.
            Assert.True(Active(play, "/LevelCanvas/new_puzzle_panel"));
            Assert.Equal(first, Active(play, "/LevelCanvas/new_puzzle_panel/first_text"));
            // Reloading the profile reads the saved values: Owl_2 and first_puzzle are 1, and
            // puzzle_attention is 1 only on a first find.
            ProfileManager.LoadProfile("Tester");
            Assert.Equal((1, 1, first ? 1 : 0), (ProfileManager.GetProperty("Owl_2"), ProfileManager.GetProperty("first_puzzle"), ProfileManager.GetProperty("puzzle_attention")));
            // The piece's image hides within 1 second, and the panel is gone by 4.2 seconds.
            play.Do("wait 1");
            Assert.False(Active(play, "/puzzle_piece/image"));
            play.Do("wait 3.2");
            Assert.False(Active(play, "/LevelCanvas/new_puzzle_panel"));
            // After a fresh load of the level, the piece is no longer there.
            play.Do("leave", "load level_2", "wait 2", "click /LevelCanvas/DialogPanel/skip", "click /LevelCanvas/StartPanel/play_button");
            Assert.False(Active(play, "/puzzle_piece"));
        }

        [Fact]
        public void TheStallStartsTheFairTimerAndTheFairShutsTheStallUntilItIsRun()
        {
            using var play = Playing();
            var stall = Get<InteractionController>(play, "/market/stall");
            play.Do("click /market/stall", "wait 7.5");
            // At 7.5 seconds the bar is about half full, so the timer runs about 15 seconds; the
            // fair is up by 15.5 seconds.
            Assert.InRange(Get<SpriteRenderer>(play, "/market/bar").size.x, 0.45f, 0.55f);
            Assert.False(Active(play, "/market/fair"));
            play.Do("wait 8");
            Assert.True(Active(play, "/market/fair"));
            // While the fair is waiting, the stall is shut and the clock hidden.
            Assert.True(stall.IsInteractionDisabled);
            Assert.False(Get<SpriteRenderer>(play, "/market/main_image/clock").enabled);
            play.Do("click /market/fair");
            // Running the fair lights the lamps for at most 0.6 seconds. Then the fair goes and
            // the stall opens again.
            Until(play, () => Active(play, "/market/lamps"));
            Until(play, () => !Active(play, "/market/lamps"), 0.6f);
            Until(play, () => !Active(play, "/market/fair"));
            Assert.False(stall.IsInteractionDisabled);
            Assert.False(Active(play, "/market/lamps"));
            // Every fair adds 2 gold to each later gold income.
            play.Do("wait 6", "click /market/stall");
            // Gold reaches 32 within 20 seconds of the next stall run.
            Until(play, () => Res(3) == 32, 20);
        }

        [Fact]
        public void ABonusGoldPileBelowThePileSizeShowsTheBonusSprite()
        {
            using var play = Playing();
            // Runs one fair first, so later gold income carries the bonus.
            play.Do("click /market/stall", "wait 16", "click /market/fair");
            Until(play, () => !Active(play, "/market/fair"));
            // After the fair the stall's 10 gold bring 2 bonus gold, one pile below the pile size.
            play.Do("wait 6", "click /market/stall");
            // The 2-gold bonus pile uses the gold_bonus sprite.
            Until(play, () => Piles().Any(p => Amount(p, LevelKit.Base[3]) == 2), 20);
            var bonus = Piles().First(p => Amount(p, LevelKit.Base[3]) == 2);
            Assert.Equal("gold_bonus", bonus.GetComponentInChildren<SpriteRenderer>().sprite.name);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void ALoopingChainWithNoTimeFiresOnceAFrame()
        {
            using var play = Playing();
            var chain = Get<ChainOfInteraction>(play, "/market");
            int fired = 0;
            // Counts each time the chain's first interaction fires.
            chain.Interactions[0].AddListener(() => fired++);
            // The start runs on a worker thread with a 3-second limit, so a chain that never
            // yields fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => chain.StartInteraction(0)).Wait(3000));
            play.Do("frames 3");
            // 4 fires = the one at start plus one for each of the 3 frames.
            Assert.Equal(4, fired);
        }

        /// <summary>A probe object built into the running level and started as the level starts its objects.</summary>
        static InteractableObject Probe(int cycleIndex, Action<GameObject> add, params State[] states)
        {
            InteractableObject probe = null;
            // probe is set inside the builder, so Build has to run it before returning, or
            // OnLevelStart would be called on null.
            Engine.Build(() =>
            {
                probe = LevelKit.Building("probe", new Vector3(0, -4.5f), cycleIndex, states);
                // add lets a test attach and set up components before the level start runs.
                add(probe.gameObject);
            });
            // Started by hand, because the level has already run its own start for the objects it
            // had.
            probe.OnLevelStart();
            return probe;
        }

        /// <summary>A slot is 0.5 wide from the collider's left edge; a click beyond the slots does nothing, a free one calls a worker.</summary>
        [Theory]
        [InlineData(0, 0.75f, 0)]
        [InlineData(2, 1.25f, 1)]
        public void TheCrewSlotComesFromTheMouseX(int upgrades, float x, int called)
        {
            using var play = Playing();
            var crew = Get<BuildingWorkerController>(play, "/sawmill");
            // Each upgrade adds a slot.
            for (int i = 0; i < upgrades; i++)
                crew.Upgrade();
            var bounds = Get<Collider2D>(play, "/sawmill").bounds;
            // Puts the mouse x units right of the collider's left edge. Slot = x / 0.5 rounded
            // down, so 0.75 is slot 1, which does not exist with no upgrades, and 1.25 is slot 2,
            // which exists after two upgrades.
            Devices.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x + x, bounds.center.y)));
            crew.Click();
            play.Do("frames 1");
            // Counts enabled worker icons, meaning slots that have called a worker.
            Assert.Equal(called, play.Find("/sawmill/image").GetComponentsInChildren<SpriteRenderer>().Count(r => r.name.StartsWith("WorkerIcon") && r.enabled));
        }

        /// <summary>
        /// A cycle limit of N allows N rounds of both stages and reports the end; a state limit
        /// of N ends the object at the Nth end of its state.
        /// </summary>
        [Theory]
        [InlineData(false, 3, 6)]
        [InlineData(true, 2, 3)]
        public void ALimitEndsTheObjectAfterItsCount(bool byState, int count, int stages)
        {
            using var play = Playing();
            // The cycle limiter's OnLimitReach is wired to SetActive(false) on this object, so
            // reached turns inactive only when the cycle limit fires.
            var reached = new GameObject("reached");
            var probe = Probe(0, go =>
            {
                if (byState)
                    go.Add<StateLimiter>().Set("Count", count).Set("StateName", "Limited");
                else
                    Kit.Wire((UnityEngine.Events.UnityEventBase)Kit.Get(go.Add<CycleLimiter>().Set("Count", count), "OnLimitReach"), reached, nameof(GameObject.SetActive), false);
            }, LevelKit.State("Limited", LevelKit.Res(), LevelKit.Res(), 1, 0), LevelKit.State("other", LevelKit.Res(), LevelKit.Res(), 1, 0));
            int done = 0;
            // Moves one stage at a time until the object has no state, with at most 20 steps. A
            // cycle limit of 3 gives 6 stages (3 rounds of 2). A state limit of 2 gives 3 stages:
            // Limited, other, Limited.
            for (; probe.GetComponent<StateController>().CurrentState != null && done < 20; done++)
                probe.StageProgress(1);
            Assert.Equal(stages, done);
            Assert.Equal(byState, reached.activeSelf);
        }

        /// <summary>Stages kept: the base count plus the level's cap for the type (the worker cap counts the first worker), then the final state.</summary>
        [Theory]
        [InlineData(E_UPGRADE_TYPE.E_HOME_UPGRADE, 1, 1, false, 2)]
        [InlineData(E_UPGRADE_TYPE.E_HOME_UPGRADE, 5, 1, true, 4)]
        [InlineData(E_UPGRADE_TYPE.E_WORKER_UPGRADE, 2, 1, true, 3)]
        [InlineData(E_UPGRADE_TYPE.E_0_UPGRADE, 3, 0, true, 1)]
        public void TheLevelCapsTheUpgrades(E_UPGRADE_TYPE type, int cap, int baseCount, bool addFinal, int kept)
        {
            using var play = Playing();
            (CLevelConfig.Instance.home_upgrade_count, CLevelConfig.Instance.worker_upgrade_count) = (cap, cap);
            // Three "up" stages, and a final state that pays 2 food.
            var probe = Probe(-1, go => go.Add<UpgradeLimiter>().Set("type", type).Set("BaseLevelCount", baseCount).Set("IsAddFinalState", addFinal)
                .Set("FinalState", LevelKit.State("final", LevelKit.Res(), LevelKit.Res(2), 1, 0)), Enumerable.Range(0, 3).Select(i => LevelKit.State("up", LevelKit.Res(), LevelKit.Res(), 1, 0)).ToArray());
            var states = probe.GetComponent<StateController>();
            // Home cap 1, base 1, no final gives 2. Home cap 5 with final gives the 3 ups plus
            // final, 4. Worker cap 2 with final gives 2 ups plus final, 3, since the first worker
            // counts. The E_0 type with base 0 gives only the final, 1.
            Assert.Equal(kept, states.GetStates.Count);
            // The final state closes the list, or its income goes to the last stage kept.
            Assert.Equal((addFinal ? "final" : "up", 2), (states.GetStates.Last().StateName, states.GetStates.Last().Incom.Resources[LevelKit.Base[0]]));
            // With no stage left to play, the object is complete at once.
            Assert.Equal(kept == 1, states.CurrentState == null);
        }

        /// <summary>The lock opens once the bolts held reach the number of chests; the counter shows them until then.</summary>
        [Theory]
        [InlineData(1, "1/2", false)]
        [InlineData(2, "2/2", true)]
        public void TheBridgeOpensWhenTheBoltsReachTheNumberOfChests(int bolts, string counter, bool open)
        {
            using var play = Playing();
            // The bridge's repair state holds the bolt requirement in its price.
            var repair = Get<StateController>(play, "/bridge").CurrentState;
            // Adds bolts straight to the player, using the bolt sprite from the price.
            CLevelController.Instance.AddResource(LevelKit.Res(repair.Price.Resources.Keys.Single(k => k.name == "bolt"), bolts));
            Assert.Equal(counter, Text(play, "/bridge/counter/Text"));
            // While locked, the price keeps a special requirement sprite; it clears once the bolts
            // reach 2, the number of chests.
            Assert.Equal(open, repair.Price.SpecialRequirementsSprite == null);
            Assert.Equal(open, Active(play, "/bridge/Arrow"));
        }

        /// <summary>The farm's next harvest of 10 food under a percent bonus (whole percents only) and a flat one.</summary>
        [Theory]
        [InlineData(12.7f, 0, 11)]
        [InlineData(0f, 2, 12)]
        [InlineData(50f, 2, 17)]
        public void IncomeBonusesChangeWhatTheNextIncomePays(float percent, int flat, int income)
        {
            using var play = Playing();
            var food = LevelKit.Base[0];
            // The percent bonus counts whole percents only. Food is added to 20 after the harvest:
            // 12.7% → 12% of 10 = 1.2 → 11. A flat 2 gives 12. 50% plus 2 gives 15 + 2 = 17.
            new GameObject("mill").Add<BonusInterface>().Set("value", percent).AddBonusResIncomByValue(food);
            var changer = new GameObject("changer").Add<ResourseProfitChanger>();
            changer.Resourse = food;
            changer.AddBonusIncomeResource(flat);
            // Finishes the farm's stage directly; the 7-second wait lets its income reach the
            // player.
            play.Find("/farm").GetComponent<InteractableObject>().StageProgress(1);
            play.Do("wait 7");
            Assert.Equal(20 + income, Res(0));
        }
    }
}
