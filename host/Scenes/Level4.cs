using System.Linq;
using game;
using Interactable;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Direction = Interactable.RailroadBuilder.Direction;

namespace Host
{
    /// <summary>
    /// level_4, the railway. The main line runs past the farm station (food is loaded), sand that
    /// slows the train and cows that stop it, to the town station, where a fed train unloads on
    /// its own. At a switch a branch line turns off past rubble to the water station, whose train
    /// fills the water tower the mill needs; the switch sends one train or the other. When the
    /// level ends, the last train and every other drive off. Goals: 30 gold and the rubble cleared.
    /// </summary>
    public static class Level4
    {
        [Assets]
        public static void Register(BUILDS_TYPE flags) => LevelKit.Owl(4);

        [Scene("level_4")]
        public static void Build()
        {
            var (config, _) = LevelKit.Common(LevelKit.Res(40, 20, 10), new[] { LevelKit.Objective(LevelKit.Base[3], 30), LevelKit.Objective("rubble") });
            LevelKit.Waypoints(new[] { new Vector3(-8, 0.5f), new Vector3(-6, 0.5f), new Vector3(-4, 0.5f), new Vector3(-2, 0.5f), new Vector3(0, 0.5f), new Vector3(2, 0.5f),
                new Vector3(4, 0.5f), new Vector3(6, 0.5f), new Vector3(6, 3), new Vector3(-2, 3) },
                0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 3, 9);
            LevelKit.Home(new Vector3(-8.5f, 1), new Vector3(-8, 0.5f), 2);

            // The main line: 14 straight parts along y -2, its objects above it. An object takes the
            // part nearest it and the next ones, as many as it covers.
            var rail = Kit.Go("Railroad").Add<Railroad>();
            Kit.Go("default", new Vector3(0, 30), rail.transform).Add<RailObject>();
            var parts = Kit.Go("PartsHolder", rail.transform).transform;
            for (int k = 0; k < 14; k++)
                Part(parts, new Vector3(-8 + k, -2), Direction.E_RIGHT, Direction.E_RIGHT, Vector3.right);
            var load = Work("load", LevelKit.Res(10), LevelKit.Res());
            var farmStation = Station("farm_station", new Vector3(-4, -1.1f), E_RAIL_OBJECT_STATE.STATION, load, ResourseType.Food, ResourseType.Load);
            Kit.Wire(load.interaction.EndInteraction, farmStation, nameof(RailStation.FreeTrain));
            OnTrack("sand", new Vector3(-2, -1.1f), E_RAIL_OBJECT_STATE.SPEED_DOWN, Work("sweep", LevelKit.Res(LevelKit.Base[1], 5), LevelKit.Res()));
            var cows = LevelKit.Building("cows", new Vector3(0, -1.1f), 0, Work("shoo", LevelKit.Res(), LevelKit.Res()));
            cows.gameObject.Add<RailStopObject>().ConnectedRailPartConut = 2;
            // Each harvest of the farm leaves a crate at the town station; a train fed one unloads by itself.
            var unload = Work("unload", LevelKit.Res(), LevelKit.Res(0, 0, 0, 10));
            var town = Station("town_station", new Vector3(2, -1.1f), E_RAIL_OBJECT_STATE.STATION, unload, ResourseType.Empty, ResourseType.Empty);
            Kit.Wire(unload.interaction.EndInteraction, town, nameof(RailStation.FreeTrain));
            var feeder = town.gameObject.Add<TrainFeeder>();
            Kit.Go("count", new Vector3(0, 0.9f), town.transform).Add<TextMeshPro>();
            Kit.Wire((UnityEventBase)Kit.Get(town, "OnTrainArrived"), feeder, nameof(TrainFeeder.TryToFeedTheTrain));
            Kit.Wire((UnityEventBase)Kit.Get(feeder, "onTrainFeeded"), town.GetComponent<WorkerController>(), nameof(WorkerController.StartWork));
            var harvest = Work("harvest", LevelKit.Res(), LevelKit.Res(10));
            Kit.Wire(harvest.interaction.EndInteraction, feeder, nameof(TrainFeeder.AddCount), 1);
            LevelKit.Building("farm", new Vector3(-2, 4), 0, harvest);

            // The branch shares the first two parts, then turns down to y -4.
            var sub = Kit.Go("SubRailroad", rail.transform).Add<SubRailroad>();
            Kit.Go("default", new Vector3(0, 30), sub.transform).Add<RailObject>();
            var subParts = Kit.Go("PartsHolder", sub.transform).transform;
            Part(subParts, new Vector3(-8, -2), Direction.E_RIGHT, Direction.E_RIGHT, Vector3.right);
            Part(subParts, new Vector3(-7, -2), Direction.E_RIGHT, Direction.E_RIGHT, Vector3.right);
            Part(subParts, new Vector3(-6, -2), Direction.E_RIGHT, Direction.E_RIGHT_DOWN, Vector3.zero);
            Part(subParts, new Vector3(-4.8f, -2.5f), Direction.E_RIGHT_DOWN, Direction.E_RIGHT_DOWN, new Vector3(1, -1));
            Part(subParts, new Vector3(-3.8f, -3.5f), Direction.E_RIGHT_DOWN, Direction.E_RIGHT, Vector3.zero);
            for (int k = 0; k < 6; k++)
                Part(subParts, new Vector3(-2.6f + k, -4), Direction.E_RIGHT, Direction.E_RIGHT, Vector3.right);
            LevelKit.Building("switch", new Vector3(-6, -0.8f), 0, Work("switch", LevelKit.Res(), LevelKit.Res())).gameObject.Add<RailroadSwitch>();
            OnTrack("rubble", new Vector3(-1.6f, -4.9f), E_RAIL_OBJECT_STATE.BLOCK, Work("clear", LevelKit.Res(LevelKit.Base[1], 10) + LevelKit.Res(LevelKit.Base[2], 5), LevelKit.Res()));

            // The water tower slows the mill while it is empty; the branch's train or the pump fills it.
            var pump = Work("pump", LevelKit.Res(), LevelKit.Res());
            var tower = LevelKit.Building("water_tower", new Vector3(6, 4), 0, pump).gameObject.Add<WaterTower>();
            Kit.Go("Area", new Vector3(-2.5f, -0.5f), tower.transform).Add<BoxCollider2D>().size = new Vector2(2, 2);
            Kit.Wire(pump.interaction.EndInteraction, tower, nameof(WaterTower.FillTower));
            var grind = Work("grind", LevelKit.Res(5), LevelKit.Res(0, 0, 0, 5));
            var mill = LevelKit.Building("mill", new Vector3(3.5f, 3.5f), 0, grind);
            mill.gameObject.Add<WaterNeed>();
            Kit.Go("Water", new Vector3(0, 1), mill.transform).Add<SpriteRenderer>().sprite = Kit.Sprite("water_needed");
            Kit.Wire(grind.interaction.EndInteraction, tower, nameof(WaterTower.EmptyTower));
            // Placed by part 7, the water station takes part 8 alone: two water parts would stop the train twice.
            var water = Station("water_station", new Vector3(-0.6f, -4.9f), E_RAIL_OBJECT_STATE.STATION_WATER, null, ResourseType.Empty, ResourseType.Empty);
            water.ConnectedRailPartConut = 1;
            Kit.Wire((UnityEventBase)Kit.Get(water, "OnTrainArrived"), tower, nameof(WaterTower.FillTower));
            Kit.Wire((UnityEventBase)Kit.Get(water, "OnTrainArrived"), water, nameof(RailStation.FreeTrain));

            // Trains come after the level canvas, so the railroad is laid when they start.
            var curve = new AnimationClip { name = "curve" }.Key(0, Vector3.zero).Key(0.5f, new Vector3(0.5f, 0.4f)).Key(1, new Vector3(1.2f, 0.5f))
                .Key(0, Quaternion.identity).Key(1, Quaternion.Euler(0, 45, 0));
            var wagon = Car<Wagon>("wagon2", rail.transform, null, curve);
            wagon = Car<Wagon>("wagon1", rail.transform, wagon, curve);
            Car<Train>("train", rail.transform, wagon, curve);
            Car<Train>("branch_train", sub.transform, null, curve);
            var last = Car<TrainEnd>("last_train", rail.transform, null, curve);
            last.transform.position = new Vector3(-9.5f, -2);
            Kit.Wire(config.EndLevelEvent, last, nameof(TrainEnd.LevelEnd));
        }

        /// <summary>A piece of track: its directions, its far end "next" and the images that show how it is built.</summary>
        static void Part(Transform holder, Vector3 position, Direction start, Direction end, Vector3 next)
        {
            var go = Kit.Go("part" + holder.childCount, position, holder);
            go.Add<RailPart>().Set("startDirection", start).Set("endDirection", end);
            Kit.Go("next", next, go.transform);
            var image = Kit.Go("image", go.transform).transform;
            Kit.Go("Bushes", image);
            Kit.Go("Caps", image);
            foreach (var name in new[] { "Rail", "Sleepers" })
            {
                var holderImage = Kit.Go(name, image);
                holderImage.Add<SpriteRenderer>();
                holderImage.Add<CImageHolder>().Sprites = new[] { "ok", "damaged", "unassembled", "empty" }.Select(s => Kit.Sprite(name + "_" + s)).ToList();
            }
            Kit.Go("wreckage_particle", Kit.Go("rail_particles", image).transform).Add<ParticleSystem>();
        }

        /// <summary>A one-worker state that the level cycles through.</summary>
        static State Work(string name, ResourceList price, ResourceList income) => LevelKit.State(name, price, income, 2);

        /// <summary>
        /// A level object lying on two parts of the track, which it holds in the given state until
        /// done; the track shows its price (wood: rails, stone: sleepers), so the price names only those.
        /// </summary>
        static void OnTrack(string name, Vector3 position, E_RAIL_OBJECT_STATE state, State work)
        {
            var obj = LevelKit.Building(name, position, -1, work);
            Kit.Go("img_0", obj.transform.Find("image"));
            obj.gameObject.Add<RailObject>().Set("state", state).ConnectedRailPartConut = 2;
        }

        /// <summary>A station of the given kind, stopping the train on its parts while it is active.</summary>
        static RailStation Station(string name, Vector3 position, E_RAIL_OBJECT_STATE kind, State work, ResourseType resource, ResourseType load)
        {
            var obj = LevelKit.Building(name, position, 0, work == null ? new State[0] : new[] { work });
            var station = obj.gameObject.Add<RailStation>().Set("state", kind).Set("ActiveState", kind).Set("ResourseType", resource).Set("LoadType", load);
            station.ConnectedRailPartConut = 2;
            return station;
        }

        /// <summary>
        /// A car of a train: its body (turned by the track, with the Animator the train drives and,
        /// on a wagon, the cargo models named after the resource types) and the car it pulls.
        /// </summary>
        static T Car<T>(string name, Transform parent, Wagon pulled, AnimationClip curve) where T : Wagon
        {
            var go = Kit.Go(name, parent);
            var car = go.Add<T>().Set("PreviousWagon", pulled).Set("UpRightToRightRotation", curve);
            go.Add<WagonAnimator>().Set("NextWagonAnimator", pulled ? pulled.GetComponent<WagonAnimator>() : null);
            var body = Kit.Go("body", go.transform);
            body.Add<SpriteRenderer>().sprite = Kit.Sprite(name);
            var spec = new AnimatorSpec(name).Trigger("Next").Float("speed");
            var layer = spec.Layer("Base Layer").State("Idle").State("start").State("Load");
            layer.Transition(null, "Load").When("Next");
            layer.Transition("Load", "Idle").Exit(1);
            body.Add<Animator>().runtimeAnimatorController = spec;
            if (typeof(T) == typeof(Wagon))
            {
                body.Add<PropertyBlockHolder>();
                var cargo = Kit.Go("cargo", body.transform).transform;
                foreach (var type in new[] { ResourseType.Empty, ResourseType.Food, ResourseType.Wood, ResourseType.Iron, ResourseType.People, ResourseType.Cow })
                    Kit.Go(type.ToString(), cargo).Add<SpriteRenderer>().sprite = Kit.Sprite("cargo_" + type);
            }
            return car;
        }
    }
}
