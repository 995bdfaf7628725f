/*
 * Plays level_3 and level_4 through a scripted Play session and checks their mechanics: bandits
 * and the sheriff, danger on roads, ice, forest, rain and fog, then trains, track repairs, cows,
 * the switch and the water tower. Each test loads a level for a new profile and drives it with
 * text commands such as click, hover, wait and frames. It then asserts on objects found by
 * hierarchy path and on the level singletons CWaypoints, CUnitController and CLevelController.
 * Until advances single frames until a condition holds, and Railway rebuilds level_4 with an edit
 * applied before it loads. Private fields are read by name through Kit.Get.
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
    /// <summary>Bandits and heroes, ice, forest, rain and fog (level_3); the railway and the water tower (level_4).</summary>
    public class Mechanics2Tests
    {
        /// <summary>
        /// Hierarchy path of the hover bubble's title text; the ice and fog tests read it as empty
        /// while an object is covered and as the object's name once it is uncovered.
        /// </summary>
        const string Title = "/LevelCanvas/Bubble/Title";

        /// <summary>The level loaded for a new profile and started from its start panel.</summary>
        static Play Level(int number)
        {
            // WithPlayer gives the session a new profile, so each test starts with nothing saved.
            var play = new Play().WithPlayer();
            // The two seconds let the load finish before the start panel's play button is clicked,
            // and the level only runs after that click.
            play.Do("load level_" + number, "wait 2", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        /// <summary>
        /// Polls done once per frame for up to seconds * 30 frames, so the default 30 seconds gives
        /// 900 frames, and stops early once done is true. The test fails if done is still false at
        /// the end. done is called once more after the loop, so a predicate with side effects, like
        /// the bend tracker in the switch test, runs one extra time.
        /// </summary>
        static void Until(Play play, System.Func<bool> done, float seconds = 30)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++)
                play.Do("frames 1");
            Assert.True(done());
        }

        /// <summary>
        /// Looks up the object by its full hierarchy path, then returns the component of type T on
        /// that object.
        /// </summary>
        static T Get<T>(Play play, string path) => play.Find(path).GetComponent<T>();

        /// <summary>
        /// Name of the object's current state, or null once it has no current state; tests use null
        /// to mean the object is finished.
        /// </summary>
        static string State(Play play, string path) => Get<StateController>(play, path).CurrentState?.StateName;

        /// <summary>
        /// True while the object is either chosen as a worker's target or already being worked on,
        /// so a job counts as started from the moment a worker sets out.
        /// </summary>
        static bool Busy(InteractableObject o) => o.IsWorkTarget || o.IsWorkInProgress;

        static string Text(Play play, string path) => play.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>
        /// Copies the level's waypoints into a new array on each access, indexed by their position
        /// in the CWaypoints list.
        /// </summary>
        static Point[] Points => CWaypoints.Instance.points.ToArray();

        /// <summary>
        /// Position in 2D, so comparisons ignore the z depth that scene objects are placed at.
        /// </summary>
        static Vector2 At(Component c) => c.transform.position;

        /// <summary>
        /// Reads the private currentIndex field by name. Train and TrainEnd objects are passed
        /// here, so each of them is a Wagon.
        /// </summary>
        static int Index(Wagon car) => (int)Kit.Get(car, "currentIndex");

        /// <summary>
        /// Name of the sprite on the part's image/&lt;image&gt; child, for example image/Rail or
        /// image/Sleepers.
        /// </summary>
        static string Sprite(RailPart part, string image) => part.transform.Find("image/" + image).GetComponent<SpriteRenderer>().sprite.name;

        /// <summary>level_4 with a change made to its scene as it is built, loaded for a new profile and started.</summary>
        static Play Railway(System.Action change)
        {
            // A new profile, as in Level.
            var play = new Play().WithPlayer();
            // Registers a builder for level_4 that first builds the usual scene and then runs
            // change on it. This has to happen before the load command so the edited scene is the
            // one that gets loaded.
            StandIn.Engine.RegisterScene("level_4", () => { Level4.Build(); change(); });
            play.Do("load level_4", "wait 2", "click /LevelCanvas/StartPanel/play_button");
            return play;
        }

        /// <summary>
        /// Sheriff's house first, then the sawmill; the bandit comes out while the sawmill works
        /// and blocks it.
        /// </summary>
        [Fact]
        public void ABanditFromTheCampBlocksTheSawmillUntilTheSheriffDrivesItOff()
        {
            using var play = Level(3);
            var sawmill = Get<InteractableObject>(play, "/mill_yard/sawmill");
            play.Do("click /sheriff_yard/sheriff_house", "wait 11", "click /mill_yard/sawmill");
            Until(play, () => sawmill.IsWorkInProgress);
            // Waits up to 5 seconds for a child named BLOCK under the sawmill's image, which is
            // how the block shows.
            Until(play, () => play.Find("/mill_yard/sawmill/image").transform.Find("BLOCK"), 5);
            var bandit = Object.FindObjectOfType<Enemy>();
            // It stands by the sawmill and stops its work; its danger is on the road point it came
            // by, so the road there is closed.
            Assert.False(sawmill.IsWorkInProgress);
            // The bandit stands on road point 4, while the danger sits on point 3; point 7 on
            // another road stays open.
            Assert.Equal((Vector2)Points[4].position, At(bandit));
            Assert.True(Points[3].IsDangerous && !Points[7].IsDangerous);
            // Clicking a blocked sawmill and waiting 12 seconds starts no work. There is still one
            // bandit and one BLOCK marker afterwards, so the click adds no duplicate.
            play.Do("click /mill_yard/sawmill", "wait 12");
            Assert.False(Busy(sawmill));
            Assert.Single(Object.FindObjectsOfType<Enemy>());
            Assert.Single(play.Find("/mill_yard/sawmill/image").GetComponentsInChildren<SpriteRenderer>(), r => r.name == "BLOCK");

            // Clicking the bandit calls the sheriff. When the bandit shows its Fear animation, the
            // sheriff stands on point 2.
            play.Do("click /bandit(Clone)");
            Until(play, () => bandit.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fear"), 10);
            Assert.Equal((Vector2)Points[2].position, At(play.Find("/sheriff_yard/Sheriff").transform));
            // Once the bandit is deactivated, the block marker and the point 3 danger are gone and
            // the sawmill accepts work again.
            Until(play, () => !bandit.gameObject.activeSelf, 5);
            Assert.Null(play.Find("/mill_yard/sawmill/image").transform.Find("BLOCK"));
            Assert.False(Points[3].IsDangerous);
            play.Do("click /mill_yard/sawmill");
            Assert.True(Busy(sawmill));
            // Errors holds whatever the session logged as errors; empty means none.
            Assert.Equal("", play.Errors);
        }

        /// <summary>
        /// The sheriff does not exist until his house is clicked, and he can't come to point 4
        /// before then.
        /// </summary>
        [Fact]
        public void TheSheriffIsWantedFromHisHouseThenArrivesAndLeavesByTeleport()
        {
            using var play = Level(3);
            var units = CUnitController.Instance;
            var house = Get<HitImage>(play, "/sheriff_yard/sheriff_house/image");
            var image = play.Find("/sheriff_yard/Sheriff/image");
            Assert.Null(units.GetHero(E_PEOPLE_TYPE.E_SHERIF));
            Assert.False(units.HeroCanCame(E_PEOPLE_TYPE.E_SHERIF, Points[4], true));
            // Three frames after start, the house's tint differs from its normal colour.
            play.Do("frames 3");
            Assert.NotEqual(house.GetNormalColor(), house.TintColor);

            play.Do("click /sheriff_yard/sheriff_house");
            // The hero exists as soon as he is called, but his image stays hidden until he arrives
            // 3.6 seconds later.
            Until(play, () => units.GetHero(E_PEOPLE_TYPE.E_SHERIF));
            Assert.False(image.activeSelf);
            play.Do("wait 3.6");
            Assert.True(image.activeSelf);
            Assert.True(units.HeroCanCame(E_PEOPLE_TYPE.E_SHERIF, Points[4]));
            // After the level completes, the image is still shown at 3.4 seconds and gone by 3.6
            // seconds, so the leaving teleport lands in that window.
            CLevelController.Instance.SetLevelComplete();
            play.Do("wait 3.4");
            Assert.True(image.activeSelf);
            play.Do("wait 0.2");
            Assert.False(image.activeSelf);
        }

        /// <summary>Every point is a step from the door's; a dangerous point is reached but never passed.</summary>
        [Theory]
        [InlineData(3, new[] { 4, 7, 10 })]
        public void ADangerousPointCutsOffTheRoadsBeyondIt(int danger, int[] cut)
        {
            // With the farm's danger placed on point 3, the points cut off in the first eleven are
            // 4, 7 and 10, meaning those beyond it on each road.
            using var play = Level(3);
            var farm = Get<InteractableObject>(play, "/farm");
            // Adds the farm to the point and then gives it weight 1; the point's danger comes from
            // the objects added to it.
            Points[danger].AddObject(farm);
            farm.DangerWeight = 1;
            Assert.Equal(cut, Points.Take(11).Where(p => p.weight < 0).Select(p => p.point_number));
            // The dangerous point keeps its own weight of 3, so it is still reached.
            Assert.Equal(danger, Points[danger].weight);
            // The first danger on the road from point 0 to point 10 is point 3.
            Assert.Equal(Points[danger], CWaypoints.Instance.GetRoadDangerousPoint(Points[0], Points[10]));
            // The sawmill lies beyond the danger, so a click on it finds no road and no worker
            // takes the job.
            play.Do("click /mill_yard/sawmill");
            Assert.False(Busy(Get<InteractableObject>(play, "/mill_yard/sawmill")));
        }

        /// <summary>The farm (point 5) turns dangerous while a worker walks 0-1-5-6 to the sheriff's house: it turns home.</summary>
        [Fact]
        public void AWorkerTurnsHomeFromADangerThatAppearsAheadOnItsRoad()
        {
            using var play = Level(3);
            var farm = Get<InteractableObject>(play, "/farm");
            // Half a second after the house click, exactly one worker is out; Single fails if
            // there are none or more than one.
            play.Do("click /sheriff_yard/sheriff_house", "wait 0.5");
            var worker = CUnitController.Instance.GetWorkers().Single(w => !w.IsInHome());
            // The danger appears on point 5, which is still ahead of the walking worker.
            Points[5].AddObject(farm);
            farm.DangerWeight = 1;
            // The worker is back home within 8 seconds with no target, and the house's work never
            // starts.
            Until(play, () => worker.IsInHome(), 8);
            Assert.Null(worker.GetTarget());
            Assert.False(Get<InteractableObject>(play, "/sheriff_yard/sheriff_house").IsWorkInProgress);
        }

        /// <summary>
        /// The ice is spawned over the farm; breaking it also starts the farm's work, and the ice
        /// is spawned again later.
        /// </summary>
        [Fact]
        public void IceCoversTheFarmUntilAClickBreaksItAndComesBackLater()
        {
            using var play = Level(3);
            var ice = play.Find("/Ice(Clone)");
            var place = ice.transform.position;
            // The ice sits one unit closer to the camera than the farm (Vector3.back is z − 1), so
            // it is drawn over the farm.
            Assert.Equal(play.Find("/farm").transform.position + Vector3.back, place);
            play.Do("hover /farm", "wait 0.5");
            // While iced, hovering the farm gives an empty title.
            Assert.Equal("", Text(play, Title));
            play.Do("leave", "click /Ice(Clone)");
            // A destroyed Unity object compares as false, so this checks that the click destroyed
            // the ice.
            Assert.False(ice);
            // The break leaves particles at the ice's old place and plays the ice_break clip
            // through a one-shot audio source.
            Assert.Equal(place, play.Find("/ice_particles(Clone)").transform.position);
            Assert.Equal("ice_break", Get<AudioSource>(play, "/One shot audio").clip.name);
            Assert.True(Busy(Get<InteractableObject>(play, "/farm")));
            play.Do("hover /farm", "wait 0.5");
            Assert.Equal("Farm", Text(play, Title));
            // 29 seconds later a new ice object is back in the scene.
            play.Do("wait 29");
            Assert.NotNull(GameObject.Find("Ice(Clone)"));
        }

        [Fact]
        public void TheForestIsCutNearestTreeFirstAndGrowsBackAfterTheRain()
        {
            // The forest's three trees are worked through the forest object itself: their own
            // colliders are off, so clicks land on the forest.
            using var play = Level(3);
            var forest = Get<Forest>(play, "/forest");
            var trees = play.Find("/forest/TreeHolder").GetComponentsInChildren<InteractableObject>();
            Assert.Equal(3, trees.Length);
            Assert.All(trees, t => Assert.False(t.GetComponent<Collider2D>().enabled));
            // Three left clicks take all three trees. The right click gives back the last one
            // taken, the middle tree, because it is farthest.
            play.Do("click /forest", "click /forest", "click /forest", "rclick /forest");
            // Nearest first: the middle tree is the farthest, so the right click gives it back.
            Assert.Equal(new[] { true, false, true }, trees.Select(Busy));
            // TreeCount is private and drops to 1 with two trees in work; it is back to 3 once all
            // trees have regrown.
            Assert.Equal(1, Kit.Get(forest, "TreeCount"));
            // Two trees turn into stumps, and after the rain every tree is Alive again.
            Until(play, () => trees.Count(t => t.GetComponent<StateController>().CurrentState.StateName == "Stump") == 2);
            Until(play, () => trees.All(t => t.GetComponent<StateController>().CurrentState.StateName == "Alive"));
            Assert.Equal(3, Kit.Get(forest, "TreeCount"));
        }

        [Fact]
        public void AStumpWaitsForTheRainWhoseTimerFillsAndEmpties()
        {
            // The rain timer's fill image shows how far the rain cycle has gone.
            using var play = Level(3);
            var fill = Get<Image>(play, "/RainTimer/fill");
            play.Do("click /tree1");
            // Within 7 seconds of cutting tree1 the rain object enters its rain state; two seconds
            // later the fill is between 0.4 and 0.6.
            Until(play, () => State(play, "/rain") == "rain", 7);
            play.Do("wait 2");
            Assert.InRange(fill.fillAmount, 0.4f, 0.6f);
            // A stump clicked during the rain does not take the click and starts no work.
            Until(play, () => State(play, "/tree1") == "Stump", 2);
            play.Do("click /tree1");
            Assert.False(Busy(Get<InteractableObject>(play, "/tree1")));
            // When the rain turns dry, the stump's regrowth work is already running.
            Until(play, () => State(play, "/rain") == "dry", 3);
            Assert.True(Get<InteractableObject>(play, "/tree1").IsWorkInProgress);
            play.Do("wait 1");
            // One second into the dry phase the fill is between 0.7 and 0.8. Six and a half
            // seconds after dry, the tree is Alive.
            Assert.InRange(fill.fillAmount, 0.7f, 0.8f);
            play.Do("wait 5.5");
            Assert.Equal("Alive", State(play, "/tree1"));
        }

        [Fact]
        public void ClearingTheFogFadesItsMistsAwayAndUncoversTheStorehouse()
        {
            // The mists are the fog's children; their positions are saved to measure how far each
            // moves.
            using var play = Level(3);
            var mists = play.Find("/fog/TreeHolder").GetComponentsInChildren<InteractableObject>();
            var from = mists.Select(At).ToArray();
            play.Do("hover /storehouse", "wait 0.5");
            // Under the fog, hovering the storehouse shows no title.
            Assert.Equal("", Text(play, Title));
            play.Do("leave", "click /fog");
            // A null state means the fog is cleared, and its collider is switched off right away.
            Until(play, () => State(play, "/fog") == null);
            Assert.False(Get<Collider2D>(play, "/fog").enabled);
            play.Do("wait 3");
            // Three seconds later each mist is fully transparent and has its collider off.
            Assert.All(mists, m => Assert.Equal(0, m.GetComponentInChildren<SpriteRenderer>().color.a));
            Assert.All(mists, m => Assert.False(m.GetComponent<Collider2D>().enabled));
            // Each mist has moved exactly 1 unit, with distances rounded to 3 decimals to absorb
            // float drift.
            Assert.Equal(new[] { 1f, 1f }, mists.Select((m, i) => (float)System.Math.Round((At(m) - from[i]).magnitude, 3)));
            play.Do("hover /storehouse", "wait 0.5");
            Assert.Equal("Storehouse", Text(play, Title));
        }

        [Fact]
        public void TheTrainRunsStationToStationAndEachHoldsItUntilItsWorkIsDone()
        {
            // On level_4 the train waits at each station until that station's work is done, then
            // moves on.
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            var train = Get<Train>(play, "/Railroad/train");
            var wagon = play.Find("/Railroad/wagon1");
            // The railroad's types are Food and Load, plus 0x1000000 (bit 24), which gives a
            // station count of one.
            Assert.Equal(ResourseType.Food | ResourseType.Load | (ResourseType)0x1000000, rail.GetResourseTypes());
            // With a single station, the wagon's cargo holder keeps only its Food child.
            Assert.Equal("Food", play.Find("/Railroad/wagon1/body/cargo").transform.Cast<Transform>().Single().name);
            Assert.Equal(0.888f, wagon.GetComponentInChildren<PropertyBlockHolder>().TintColor.r, 3);
            // The train reaches part 6, the farm station. With sand and cows cleared, it still
            // stays there 5 seconds later.
            Until(play, () => Index(train) == 6, 10);
            play.Do("wait 5", "click /sand", "click /cows");
            Assert.Equal(6, Index(train));
            // The wagon trails the train by exactly one unit on x.
            Assert.Equal(-1, At(wagon.transform).x - At(train).x, 3);

            // Starting the farm station makes the wagon play Load while the train stays at 6.
            // After that the train goes on to 12, the town station.
            play.Do("click /farm_station");
            Until(play, () => wagon.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Load"), 10);
            Assert.Equal(6, Index(train));
            Until(play, () => Index(train) == 12, 15);
            play.Do("wait 5");
            Assert.Equal(12, Index(train));
            // The town station holds the train until clicked. Its work ends with 10 gold for the
            // player, read from Base[3].
            play.Do("click /town_station");
            Until(play, () => Index(train) != 12, 20);
            Assert.Equal(10, CLevelController.Instance.PlayersResources[LevelKit.Base[3]]);
        }

        [Fact]
        public void BlockedAndSlowTrackIsMendedLikeABuilding()
        {
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            // SubRailroad is the branch line, and its part numbers are its own.
            var branch = Get<SubRailroad>(play, "/Railroad/SubRailroad");
            // Branch parts 6 and 7 start blocked and show an empty rail.
            Assert.Equal(new[] { E_RAIL_OBJECT_STATE.BLOCK, E_RAIL_OBJECT_STATE.BLOCK }, new[] { branch.GetPart(6).State, branch.GetPart(7).State });
            Assert.Equal("Rail_empty", Sprite(branch.GetPart(6), "Rail"));
            // Main part 7 is slowed; the speed at point 6 is 0.67 × 0.67 = 0.4489, checked to 4
            // decimals.
            Assert.Equal(E_RAIL_OBJECT_STATE.SPEED_DOWN, rail.GetPart(7).State);
            Assert.Equal(0.67f * 0.67f, rail.GetSpeedByPoint(6), 4);
            // Clearing the rubble and the sand frees the branch part, restores speed 1 and shows
            // intact rails on both lines.
            play.Do("click /rubble", "click /sand");
            Until(play, () => State(play, "/rubble") == null && State(play, "/sand") == null);
            Assert.Equal(E_RAIL_OBJECT_STATE.FREE, branch.GetPart(6).State);
            Assert.Equal("Rail_ok", Sprite(branch.GetPart(6), "Rail"));
            Assert.Equal(1f, rail.GetSpeedByPoint(6));
            Assert.Equal("Rail_ok", Sprite(rail.GetPart(7), "Rail"));
        }

        [Fact]
        public void TheCowsStopTheTrainUntilChasedOffAndComeBackLater()
        {
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            // The cows hold part 9 at STOP; the speed at point 10 is 0.001, checked to 5 decimals.
            Assert.Equal(E_RAIL_OBJECT_STATE.STOP, rail.GetPart(9).State);
            Assert.Equal(0.001f, rail.GetSpeedByPoint(10), 5);
            play.Do("click /cows");
            // After the cows are chased off, part 9 stays FREE for at least 19.8 seconds and is
            // STOP again by 20.2 seconds.
            Until(play, () => rail.GetPart(9).State == E_RAIL_OBJECT_STATE.FREE, 15);
            play.Do("wait 19.8");
            Assert.Equal(E_RAIL_OBJECT_STATE.FREE, rail.GetPart(9).State);
            play.Do("wait 0.4");
            Assert.Equal(E_RAIL_OBJECT_STATE.STOP, rail.GetPart(9).State);
            // When the cows come back, their object is already in work again, and 2 seconds later
            // the track is free.
            Assert.True(Get<InteractableObject>(play, "/cows").IsWorkInProgress);
            play.Do("wait 2");
            Assert.Equal(E_RAIL_OBJECT_STATE.FREE, rail.GetPart(9).State);
        }

        [Fact]
        public void ATrainPassingTheCowsKeepsThemAwayForAnotherReloadTime()
        {
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            // With the cows chased off and the farm station done, the train runs on toward part 9.
            play.Do("click /cows", "click /farm_station");
            // The cows' return time counts from the moment the train reaches part 9, not from the
            // chase.
            Until(play, () => Index(Get<Train>(play, "/Railroad/train")) == 9);
            play.Do("wait 19.8");
            Assert.Equal(E_RAIL_OBJECT_STATE.FREE, rail.GetPart(9).State);
            play.Do("wait 0.4");
            // As in the cows test, they are back between 19.8 and 20.2 seconds later.
            Assert.Equal(E_RAIL_OBJECT_STATE.STOP, rail.GetPart(9).State);
        }

        [Fact]
        public void TheSwitchSendsTheBranchTrainAlongItsCurveToFillTheWaterTower()
        {
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            var branch = Get<SubRailroad>(play, "/Railroad/SubRailroad");
            var train = Get<Train>(play, "/Railroad/SubRailroad/branch_train");
            // Part 1 is the same object on both lines, which is where the switch sits.
            Assert.Equal(rail.GetPart(1), branch.GetPart(1));
            // Before the switch is set, part 2 is visible on the main line and hidden on the
            // branch.
            Assert.Equal((E_RAIL_OBJECT_STATE.FREE, E_RAIL_OBJECT_STATE.INVISIBLE), (rail.GetPart(2).State, branch.GetPart(2).State));
            play.Do("click /rubble");
            // Even with the rubble cleared, the branch train does not leave index 0 while the
            // switch is unset.
            Until(play, () => State(play, "/rubble") == null);
            play.Do("wait 5");
            Assert.Equal(0, Index(train));

            // Setting the switch makes branch part 2 the visible one and shows main part 2 as
            // empty rail.
            play.Do("click /switch");
            Until(play, () => branch.GetPart(2).State == E_RAIL_OBJECT_STATE.FREE, 10);
            Assert.Equal(E_RAIL_OBJECT_STATE.INVISIBLE, rail.GetPart(2).State);
            Assert.Equal("Rail_empty", Sprite(rail.GetPart(2), "Rail"));
            // On the curved part the train follows the clip, above the straight line between the ends.
            float bend = 0;
            Until(play, () =>
            {
                if (Index(train) == 2)
                    bend = Mathf.Max(bend, At(train).y - (-2 - 0.5f * (At(train).x + 6) / 1.2f));
                return Index(train) == 3;
            }, 10);
            // The curve rises 0.15 to 0.25 above that chord.
            Assert.InRange(bend, 0.15f, 0.25f);
            // When the branch train delivers, the mill's Water child is switched off, and the
            // train is at part 8.
            Until(play, () => !play.Find("/mill/Water").activeSelf, 10);
            Assert.Equal(8, Index(train));
        }

        [Fact]
        public void AFedTrainUnloadsByItselfButAClosedStationFeedsNone()
        {
            using var play = Level(4);
            // The feeder keeps a count of deliveries waiting at the town station and shows it on
            // the count label.
            var feeder = Get<TrainFeeder>(play, "/town_station");
            var count = Get<TMPro.TextMeshPro>(play, "/town_station/count");
            // The label is red at zero and white once there is a count.
            Assert.Equal(("0", Color.red), (count.text, count.color));
            // This farm, sand, cows and farm station sequence gets one delivery to the town
            // station.
            play.Do("click /farm", "click /sand", "click /cows", "click /farm_station");
            Until(play, () => count.text == "1", 20);
            Assert.Equal(Color.white, count.color);
            var train = Get<Train>(play, "/Railroad/train");
            Until(play, () => Index(train) == 12, 20);
            // One frame after the train reaches part 12, the count has gone to 0 and the station's
            // work has started: it unloads without a click.
            play.Do("frames 1");
            Assert.Equal("0", count.text);
            Assert.True(Get<InteractableObject>(play, "/town_station").IsWorkInProgress);
            Until(play, () => Index(train) != 12, 15);

            // Once deactivated, the station keeps its count of 1 even though TryToFeedTheTrain is
            // called.
            Get<RailStation>(play, "/town_station").Deactivate();
            feeder.AddCount(1);
            feeder.TryToFeedTheTrain();
            Assert.Equal("1", count.text);
        }

        [Fact]
        public void ObjectsByTheEndsOfTheTrackTakeTheTrackThatIsThere()
        {
            // The sand lies by the main line's last part, the rubble by the branch's.
            using var play = Railway(() =>
            {
                // Both objects are moved before the level loads, so each one takes the part it
                // lies by when the scene is set up.
                GameObject.Find("sand").transform.position = new Vector3(5, -1.1f);
                GameObject.Find("rubble").transform.position = new Vector3(2.4f, -4.9f);
            });
            // The sand slows main part 13, and the rubble blocks branch part 10.
            Assert.Equal(E_RAIL_OBJECT_STATE.SPEED_DOWN, Get<Railroad>(play, "/Railroad").GetPart(13).State);
            Assert.Equal(E_RAIL_OBJECT_STATE.BLOCK, Get<SubRailroad>(play, "/Railroad/SubRailroad").GetPart(10).State);
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void AWaterStationJustPastTheFarmStationLeavesTheFarmStationFree()
        {
            // The water station takes part 7, the one past the farm station's stop.
            using var play = Railway(() => GameObject.Find("water_station").transform.position = new Vector3(-1.9f, -2.9f));
            // The moved water station takes part 7.
            var train = Get<Train>(play, "/Railroad/train");
            play.Do("click /farm_station");
            // The train goes past the farm station to part 7. Two frames later it has delivered
            // water, and the farm station has no arrived train held.
            Until(play, () => Index(train) == 7, 20);
            play.Do("frames 2");
            Assert.False(play.Find("/mill/Water").activeSelf);
            Assert.Null(Kit.Get(Get<RailStation>(play, "/farm_station"), "ArrivedTrain"));
        }

        [Fact]
        public void TheMillWorksTwiceAsLongWhileTheWaterTowerIsEmpty()
        {
            using var play = Level(4);
            // The mill's current state's work time is 4 while the Water child is active.
            var mill = Get<StateController>(play, "/mill");
            Assert.Equal((4f, true), (mill.CurrentState.WorkTime, play.Find("/mill/Water").activeSelf));
            // The water tower click switches Water off and sets the work time to 2.
            play.Do("click /water_tower");
            Until(play, () => mill.CurrentState.WorkTime == 2);
            Assert.False(play.Find("/mill/Water").activeSelf);
            // Running the mill switches Water back on and sets the work time back to 4.
            play.Do("click /mill");
            Until(play, () => mill.CurrentState.WorkTime == 4);
            Assert.True(play.Find("/mill/Water").activeSelf);
        }

        [Fact]
        public void TheWaterTowerSetsTheWorkTimeOfTheMillsPresentState()
        {
            // Adds a fourth state, bake, with work time 3 to the mill's states before load, so the
            // mill can be in a state other than its first.
            using var play = Railway(() => GameObject.Find("mill").GetComponent<StateController>().GetStates.Add(LevelKit.State("bake", LevelKit.Res(), LevelKit.Res(), 3)));
            var mill = Get<StateController>(play, "/mill");
            play.Do("click /mill");
            Until(play, () => mill.CurrentState.StateName == "bake");
            // With the mill in bake, the water tower's change leaves the work time at 3.
            play.Do("click /water_tower");
            Until(play, () => !play.Find("/mill/Water").activeSelf);
            Assert.Equal(3f, mill.CurrentState.WorkTime);
        }

        [Fact]
        public void WhenTheLevelEndsTheLastTrainDrivesToTheEndOfTheLine()
        {
            using var play = Level(4);
            // The last train sits at (-9.5, -2) until the level completes, even with the cows
            // gone.
            var last = Get<TrainEnd>(play, "/Railroad/last_train");
            var rail = Get<Railroad>(play, "/Railroad");
            play.Do("click /cows");
            Until(play, () => rail.GetPart(9).State == E_RAIL_OBJECT_STATE.FREE, 15);
            Assert.Equal(new Vector2(-9.5f, -2), At(last));
            CLevelController.Instance.SetLevelComplete();
            // After completion it runs to part 12, and its x rounds to 4 (precision 0).
            Until(play, () => Index(last) == 12, 10);
            Assert.Equal(4, At(last).x, 0);
        }

        /// <summary>Part states as digits (1 station, 2 block, 4 short station, 6 water station).</summary>
        [Theory]
        [InlineData("00001100000000", 1, 6)]
        [InlineData("00004000000000", 1, 5)]
        [InlineData("00006000000000", 1, 4)]
        [InlineData("00021100000000", 1, -1)]
        [InlineData("02001100000000", 1, -1)]
        [InlineData("00001100110000", 6, 10)]
        [InlineData("00001100000000", 6, -1)]
        public void TheNextStationIsTheFirstAheadUnlessTheTrackIsBlocked(string states, int from, int stop)
        {
            // Each digit is turned into a part state by subtracting '0'.
            using var play = Level(4);
            var rail = Get<Railroad>(play, "/Railroad");
            for (int i = 0; i < states.Length; i++)
                rail.GetPart(i).State = (E_RAIL_OBJECT_STATE)(states[i] - '0');
            // For example, with stations on parts 4 and 5, a run from part 1 gives 6. A short
            // station on 4 gives 5, and a water station on 4 gives 4. A block on part 3, or on
            // part 1 itself, gives −1. From part 6, stations on 8 and 9 give 10, and with none
            // ahead the result is −1.
            Assert.Equal(stop, rail.GetNextAchievableStation(from));
        }

        /// <summary>A part shows its object's price: wood unbuilt rails, stone sleepers, gold bushes; blocked parts show nothing.</summary>
        [Theory]
        [InlineData(E_RAIL_OBJECT_STATE.SPEED_DOWN, 5, 0, 0, "Rail_damaged", "Sleepers_ok", false)]
        [InlineData(E_RAIL_OBJECT_STATE.SPEED_DOWN, 5, 5, 5, "Rail_damaged", "Sleepers_damaged", true)]
        [InlineData(E_RAIL_OBJECT_STATE.BLOCK, 5, 5, 0, "Rail_empty", "Sleepers_empty", false)]
        public void TheTrackShowsWhatItsRepairCosts(E_RAIL_OBJECT_STATE state, int wood, int stone, int gold, string rail, string sleepers, bool bushes)
        {
            using var play = Level(4);
            // Part 12 of the main line is used as a sample part.
            var part = Get<Railroad>(play, "/Railroad").GetPart(12);
            var price = new ResourceList();
            // Only resources with a count above 0 go into the price. For example, (5, 0, 0) gives
            // 5 wood only, which shows a damaged rail, intact sleepers and no bushes.
            foreach (var (sprite, n) in new[] { (LevelKit.Base[1], wood), (LevelKit.Base[2], stone), (LevelKit.Base[3], gold) }.Where(p => p.Item2 > 0))
                price.AddResource(sprite, n);
            part.State = state;
            // State is set before SetState, so the sprites are chosen for that state with this
            // price.
            part.SetState(price);
            Assert.Equal((rail, sleepers, bushes), (Sprite(part, "Rail"), Sprite(part, "Sleepers"), part.transform.Find("image/Bushes").gameObject.activeSelf));
        }

        /// <summary>Station types with their count from bit 24: one station's cargo shows, anything more an empty wagon.</summary>
        [Theory]
        [InlineData((int)(ResourseType.Food | ResourseType.Load) + 0x1000000, "Food", 0.888f)]
        [InlineData((int)ResourseType.Money + 0x1000000, "Empty", 0.271f)]
        [InlineData((int)(ResourseType.Food | ResourseType.Wood) + 0x2000000, "Empty", 0.575f)]
        [InlineData((int)(ResourseType.Food | ResourseType.Wood) + 0x1000000, "Empty", 0.575f)]
        [InlineData((int)(ResourseType.Food | ResourseType.Takeable | ResourseType.Interactable), "Empty", 0.575f)]
        public void AWagonCarriesTheCargoOfItsOnlyStation(int types, string cargo, float red)
        {
            // A bare session with no profile and no level, only started, to build a wagon by hand.
            using var play = new Play();
            play.Do("start");
            // Builds wagon → body → cargo, and cargo holds Empty, Food and Wood children for
            // SetType to choose from.
            var wagon = new GameObject("wagon").AddComponent<WagonAnimator>();
            var body = new GameObject("body").AddComponent<PropertyBlockHolder>();
            body.transform.SetParent(wagon.transform);
            var hold = new GameObject("cargo").transform;
            hold.SetParent(body.transform);
            foreach (var type in new[] { "Empty", "Food", "Wood" })
                new GameObject(type).transform.SetParent(hold);
            wagon.SetType((ResourseType)types);
            // Unity only destroys objects at the end of a frame, so the unused cargo children are
            // gone only after one frame has run.
            play.Do("frames 1");
            // Exactly one cargo child is left, and the body's red tint matches the case, checked
            // to 3 decimals.
            Assert.Equal(cargo, hold.Cast<Transform>().Single().name);
            Assert.Equal(red, body.TintColor.r, 3);
        }
    }
}
