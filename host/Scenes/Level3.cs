using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using RequiredWorker = Interactable.RequiredWorker;

namespace Host
{
    /// <summary>
    /// level_3, bandits and the cold: a bandit camp sends bandits to the sawmill and the sheriff,
    /// once his house is built, drives them off; ice freezes the farm; the forest is cut tree by
    /// tree and grows back after the rain, as the two trees by the sheriff's house do; fog hides
    /// the storehouse. Goals: the storehouse, the sheriff's house (the sheriff rides off when the
    /// level ends) and 30 wood.
    /// </summary>
    public static class Level3
    {
        [Assets]
        public static void Register(BUILDS_TYPE flags) => LevelKit.Owl(3);

        [Scene("level_3")]
        public static void Build()
        {
            var wood = LevelKit.Base[1];
            var (config, level) = LevelKit.Common(LevelKit.Res(30), new[] { LevelKit.Objective("storehouse"), LevelKit.Objective("sheriff_house"), LevelKit.Objective(wood, 30) });
            LevelKit.Waypoints(new[] { new Vector3(-7, -3), new Vector3(-4, -3), new Vector3(-1, -3), new Vector3(2, -3), new Vector3(5, -3), new Vector3(-4, 0),
                new Vector3(-6.5f, 1.5f), new Vector3(2, 0), new Vector3(-3, 2.5f), new Vector3(-1, 1.5f), new Vector3(6.5f, -1.5f) },
                0, 1, 1, 2, 2, 3, 3, 4, 1, 5, 5, 6, 3, 7, 5, 8, 2, 9, 4, 10);
            LevelKit.Home(new Vector3(-7.5f, -3.5f), new Vector3(-7, -3), 2);
            LevelKit.Building("farm", new Vector3(-5.5f, -1), 0, LevelKit.State("harvest", LevelKit.Res(), LevelKit.Res(10), 2)).tag = "can_freeze";
            LevelKit.Building("storehouse", new Vector3(-1, 2.3f), -1, LevelKit.State("build", LevelKit.Res(0, 20), LevelKit.Res(), 3));

            // The sheriff stands first in his yard, so the house is alerted when he is wanted.
            var yard = Kit.Go("sheriff_yard").transform;
            var sheriff = Hero("Sheriff", E_PEOPLE_TYPE.E_SHERIF, new Vector3(-6.5f, 2), yard);
            var teleport = sheriff.gameObject.Add<TeleportFeatures>();
            teleport.PeoplesType.Add(E_PEOPLE_TYPE.E_SHERIF);
            var house = LevelKit.State("build", LevelKit.Res(20), LevelKit.Res(), 3);
            Kit.Wire(house.interaction.EndInteraction, sheriff, nameof(CWorker.AddToUnits));
            Kit.Wire(house.interaction.EndInteraction, teleport, nameof(TeleportFeatures.TeleportInGame));
            LevelKit.Building("sheriff_house", new Vector3(-6.5f, 2.5f), -1, house).transform.SetParent(yard, false);
            Kit.Wire(config.EndLevelEvent, teleport, nameof(TeleportFeatures.TeleportAway));

            // The bandits stop the mill yard's work while they stand there.
            var mill = Kit.Go("mill_yard").transform;
            var sawmill = LevelKit.Building("sawmill", new Vector3(6.5f, -1.2f), 0, LevelKit.State("saw", LevelKit.Res(), LevelKit.Res(0, 10), 4));
            sawmill.transform.SetParent(mill, false);
            var camp = LevelKit.Building("bandit_camp", new Vector3(2.8f, 1.2f), -1);
            camp.gameObject.Add<EnemyGenerator>().Set("affectedBuildings", new List<InteractableObject> { sawmill }).Set("enemyPrefab", Bandit())
                .Set("generatePosition", Kit.Go("gate", Vector3.zero, camp.transform).transform).Set("timeBetweenEnemies", 10f);

            // Ice covers the farm at the start and every 30 s; a click breaks it.
            var ice = Kit.Go("Ice");
            ice.Add<SpriteRenderer>().sprite = Kit.Sprite("ice");
            ice.Add<BoxCollider2D>().size = new Vector2(2, 2);
            var particles = Kit.Go("ice_particles");
            particles.Add<ParticleSystem>();
            ice.Add<Ice>().Set("IceParticles", Engine.MakeAsset(particles)).Set("IceBreakSound", Kit.Clip("ice_break"));
            Kit.Go("IceController").Add<IceController>().Set("IcePrefab", Engine.MakeAsset(ice)).freezeInterval = 30;

            // The forest's trees are cut one a click, nearest first; the rain grows every stump back.
            var tree = Tree("tree", Vector3.zero);
            var forest = LevelKit.LevelObject<WorkerController>("forest", new Vector3(-3, 3.7f), LevelKit.State("forest", LevelKit.Res(), LevelKit.Res(), 1, 0));
            var woods = forest.gameObject.Add<Forest>().Set("TreePositions", new List<Vector3> { new Vector3(-1.2f, 0), new Vector3(0, 0.5f), new Vector3(1.2f, 0) })
                .Set("TreePrefab", Engine.MakeAsset(tree));
            Mouse(forest, woods, nameof(Forest.Click), nameof(Forest.RightClick));
            Tree("tree1", new Vector3(-8, 0.5f));
            Tree("tree2", new Vector3(-8, 2.8f));
            var rain = LevelKit.LevelObject<WorkerController>("rain", new Vector3(6, 3.5f), Timed("clouds", 6), Timed("rain", 4), Timed("dry", 4));
            rain.GetComponent<StateController>().CycleIndex = 0;
            var regrow = rain.gameObject.Add<TreeRegenerator>();
            var states = rain.GetComponent<StateController>().GetStates;
            Kit.Wire(states[1].interaction.EndInteraction, regrow, nameof(TreeRegenerator.ActivateAllTree));
            Kit.Wire(states[1].interaction.EndInteraction, woods, nameof(Forest.ActivateAllTree));
            Kit.Wire((UnityEventBase)Kit.Get(rain, "StartupInteraction"), rain.GetComponent<WorkerController>(), nameof(WorkerController.StartWork));
            var timer = Kit.Canvas("RainTimer");
            timer.Add<LevelRainTiming>().Set("_fillImage", Kit.Image("fill", timer.transform, Kit.Sprite("rain_fill")).At(0, 4.7f, 2, 0.3f));

            // The fog's mists lie over the storehouse until the fog is cleared.
            var mist = LevelKit.LevelObject<WorkerController>("mist", Vector3.zero);
            mist.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
            var fog = LevelKit.Building("fog", new Vector3(0.5f, 2.5f), -1, LevelKit.State("clear", LevelKit.Res(10), LevelKit.Res(), 3));
            fog.gameObject.Add<Fog>().Set("TreePositions", new List<Vector3> { new Vector3(-1.5f, -0.2f, -1), new Vector3(-0.9f, 0.3f, -1) }).Set("TreePrefab", Engine.MakeAsset(mist));
        }

        /// <summary>A hero: a worker of his own type who waits, hidden, in the scene until he joins the units.</summary>
        static CHero Hero(string name, E_PEOPLE_TYPE type, Vector3 position, Transform parent)
        {
            var go = Kit.Go(name, position, parent);
            var hero = go.Add<CHero>().Set("walk_speed", 1.5f).Set("idle_after_work_time", 0.5f);
            hero.hero_type = type;
            var image = Kit.Go("image", go.transform);
            image.Add<SpriteRenderer>().sprite = Kit.Sprite(name);
            image.Add<Animator>().runtimeAnimatorController = LevelKit.WorkerAnimator();
            image.Add<ToolsActivator>();
            return hero;
        }

        /// <summary>The bandit: a level object only the sheriff can fight, which blocks the building it reaches.</summary>
        static Enemy Bandit()
        {
            var fight = LevelKit.State("fight", LevelKit.Res(), LevelKit.Res(), 3);
            fight.RequiredWorkers = new List<RequiredWorker> { new RequiredWorker { workerType = E_PEOPLE_TYPE.E_SHERIF, Animation = "work" } };
            var bandit = LevelKit.Building("bandit", Vector3.zero, -1, fight).Set("dangerWeight", 1);
            var spec = new AnimatorSpec("bandit").Trigger("Move", "Stop", "fear", "attack").Float("Direction");
            var layer = spec.Layer("Base Layer").State("Idle").State("Walk").State("Fear");
            layer.Transition(null, "Walk").When("Move");
            layer.Transition(null, "Idle").When("Stop");
            layer.Transition(null, "Fear").When("fear");
            bandit.transform.Find("image").gameObject.Add<Animator>().runtimeAnimatorController = spec;
            var enemy = bandit.gameObject.Add<Enemy>().Set("blockSprite", Kit.Sprite("block")).Set("blockColor", Color.white);
            Kit.Wire(fight.interaction.EndInteraction, enemy, nameof(Enemy.Defeat));
            Kit.Wire(enemy.OnArived, enemy, nameof(Enemy.SetGeneratorsActive), false);
            Kit.Wire(enemy.OnDefeat, enemy, nameof(Enemy.SetGeneratorsActive), true);
            return Engine.MakeAsset(enemy);
        }

        /// <summary>A tree (object name "tree"): cut for wood, then a stump that only the rain grows back.</summary>
        static InteractableObject Tree(string name, Vector3 position)
        {
            var stump = LevelKit.State("Stump", LevelKit.Res(), LevelKit.Res(), 6, 0);
            stump.Price.SpecialRequirementsSprite = Kit.Sprite("rain_needed");
            var tree = LevelKit.Building(name, position, 0, LevelKit.State("Alive", LevelKit.Res(), LevelKit.Res(0, 5), 2), stump);
            tree.Name = "tree";
            tree.NameTitle = "tree_title";
            return tree;
        }

        /// <summary>A state that runs on time alone.</summary>
        static State Timed(string name, float seconds)
        {
            var state = LevelKit.State(name, LevelKit.Res(), LevelKit.Res(), seconds);
            state.RequiredWorkers = new List<RequiredWorker> { new RequiredWorker { workerType = E_PEOPLE_TYPE.E_TIME } };
            return state;
        }

        /// <summary>The object's bubble on hover, and its left and right clicks to the given methods.</summary>
        static void Mouse(InteractableObject obj, Object target, string left, string right)
        {
            var interaction = obj.GetComponent<InteractionController>();
            void On(string evt, Object to, string method) => Kit.Wire((UnityEventBase)Kit.Get(interaction, evt), to, method);
            On("MouseEnterInteraction", interaction, nameof(InteractionController.ShowBubble));
            On("MouseLeftDownInteraction", target, left);
            On("MouseRightDownInteraction", target, right);
            On("MouseExitInteraction", interaction, nameof(InteractionController.HideBubble));
        }
    }
}
