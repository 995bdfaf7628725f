/*
 * Assembles the shared parts of a level scene as GameObjects with components, and registers a few
 * assets under resource paths. Register builds the base resource list, the first level's dialogue
 * and owl; Common then builds the camera, CLevelConfig, the top bar and the level canvas in that
 * order, handing the canvas the objective count so its goal and objective texts match. Level
 * builders then add the road graph (Waypoints), the home with its worker prefab (Home), and
 * objects through Building, which wraps LevelObject with mouse wiring, a bubble progress bar and
 * income drops. State is the common way to describe a stage's price, income, time and workers.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Interaction = Interactable.Interaction;
using RequiredWorker = Interactable.RequiredWorker;
using StageIncom = Interactable.StageIncom;
using StagePrice = Interactable.StagePrice;
using UnityEventFloat = Interactable.UnityEventFloat;

namespace Host
{
    /// <summary>
    /// The parts of a level scene, each with only what the level's scripts look up: the level canvas
    /// (controller, bubble, dialogue, start, result, scroll and menu panels, objectives, inventory),
    /// the top bar (timer with its medal bars, awards, worker count), the home with its workers, the
    /// road graph and the level objects. A level builder puts them together with its own numbers.
    /// </summary>
    public static class LevelKit
    {
        /// <summary>The five base resources, as every ResourceList reads them.</summary>
        public static Sprite[] Base => RequiredResourcesList.Get().baseResources;

        /// <summary>
        /// Creates the base resource list and registers it with the first level's dialogue and owl;
        /// the later levels' Register methods add only their own owl.
        /// </summary>
        [Assets]
        public static void Register(BUILDS_TYPE flags)
        {
            var list = ScriptableObject.CreateInstance<RequiredResourcesList>();
            // The array keeps the order of these names, so its second entry is the wood sprite and
            // its fourth the gold sprite, which is what the level builders reach as Base[1] and
            // Base[3].
            list.baseResources = new[] { "food_res", "wood_res", "stone_res", "gold_res", "iron_res" }.Select(n => Kit.Sprite(n)).ToArray();
            Engine.RegisterResource("RequiredResourcesList", list);
            // Three lines but two speakers: the first and third lines share one Sheriff Speaker,
            // because Dialog creates a single Speaker for each distinct name.
            Engine.RegisterResource("Dialog/level_1", Dialog("level_1_dialog_", "Sheriff", "Mayor", "Sheriff"));
            Owl(1);
        }

        /// <summary>A dialogue: one speaker a line, each speaker a Spine skeleton with its own data.</summary>
        public static LevelDialog Dialog(string key, params string[] lineSpeakers)
        {
            var speakers = new Dictionary<string, Speaker>();
            // Distinct keeps a speaker who has several lines from getting several Speaker objects
            // and skeletons.
            foreach (var name in lineSpeakers.Distinct())
            {
                // The chained assignment stores the new Speaker in the dictionary and in the local
                // variable at once.
                var speaker = speakers[name] = ScriptableObject.CreateInstance<Speaker>();
                speaker.name = name;
                // Each skeleton is a fresh GameObject made into an asset; its data asset is a new,
                // empty SkeletonDataAsset instance.
                speaker.skeleton = Engine.MakeAsset(Kit.Go(name).Add<SkeletonMecanim>());
                speaker.skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            }
            var dialog = ScriptableObject.CreateInstance<LevelDialog>();
            dialog.dialogKey = key;
            // One entry for each line, in line order, looked up by name, so the list is as long as
            // lineSpeakers and may hold the same Speaker twice.
            dialog.dialogSpeakers = lineSpeakers.Select(n => speakers[n]).ToList();
            return dialog;
        }

        /// <summary>The level's puzzle owl the result panel shows, "Owl/owl_N".</summary>
        public static void Owl(int level)
        {
            // The object name and sprite both use "owl_N"; the asset path adds the "Owl/" folder,
            // for example "Owl/owl_3" for Level3.
            var owl = Kit.Go("owl_" + level);
            owl.Add<Animator>();
            Kit.Go("image", owl.transform).Add<SpriteRenderer>().sprite = Kit.Sprite("owl_" + level);
            Engine.RegisterResource("Owl/owl_" + level, Engine.MakeAsset(owl));
        }

        /// <summary>
        /// The counts are passed straight to the ResourceList constructor; Res() with no counts is
        /// the empty list the levels use for "no price" or "no income".
        /// </summary>
        public static ResourceList Res(params int[] baseCounts) => new ResourceList(baseCounts);

        /// <summary>
        /// A list holding one resource named by its sprite; Level4 adds two of these with + to
        /// price the rubble in wood and stone.
        /// </summary>
        public static ResourceList Res(Sprite sprite, int count)
        {
            var res = new ResourceList();
            res.AddResource(sprite, count);
            return res;
        }

        /// <summary>
        /// Camera, CLevelConfig, the top bar and the level canvas, in the order their Awake and Start
        /// need (config before objectives, timer before the level's start applies skills).
        /// </summary>
        public static (CLevelConfig config, CLevelController level) Common(ResourceList start, CObective[] objectives, params SkillType[] skills)
        {
            // The camera comes first so that everything built after it, the canvas included, finds
            // it in the scene.
            Kit.Camera();
            Kit.Go("BG Camera").Add<Camera>();
            var config = Kit.Go("LevelConfig").Add<CLevelConfig>();
            config.start_resorce = start;
            // The objectives array is copied into a list; the caller's array is still used
            // afterwards for its length.
            config.objectives = objectives.ToList();
            // Each skill type is wrapped in its own Skill; with no skills passed, the list is
            // empty.
            config.skills = skills.Select(s => new Skill { type = s }).ToList();
            // The top bar with its timer is built before the canvas, as the summary's order
            // requires.
            Top();
            // The canvas gets the objective count: with three objectives it makes goal1 to goal3
            // on the start panel and objective1 to objective3 in the objectives list.
            return (config, Canvas(objectives.Length));
        }

        /// <summary>
        /// An objective met by an object, matched by its name, such as "storehouse".
        /// </summary>
        public static CObective Objective(string objectName) => new CObective { object_name = objectName };

        /// <summary>
        /// An objective met by holding count units of the resource whose sprite is given, such as
        /// 30 wood.
        /// </summary>
        public static CObective Objective(Sprite inventory, int count) => new CObective { inventory_name = inventory, need_count = count };

        static void Top()
        {
            var levels = Kit.Go("LevelsConfig").Add<CLevelsConfig>();
            // Five entries each, the first 0; every later entry of the hard list is lower than the
            // normal one at the same index.
            levels.LevelsGoldTime = new List<float> { 0, 120, 150, 180, 210 };
            levels.HardLevelsGoldTime = new List<float> { 0, 100, 120, 150, 180 };
            var top = Kit.Canvas("TopBar");
            Kit.Image("bg_top_timer", top.transform);
            Kit.Image("bg_top_no_timer", top.transform);
            var timing = Kit.Ui("Timer", top.transform);
            var timer = timing.Add<CLevelTiming>();
            timing.Add<AnimationHelper>();
            // One medal Image per name, made in the order bronze, silver, gold, each with its
            // "medal_" sprite.
            timer.medalImages = new[] { "bronze", "silver", "gold" }.Select(n => Kit.Image(n, timing.transform, Kit.Sprite("medal_" + n))).ToArray();
            // Three slots, one for each medal image, left empty here.
            timer.medalAnimator = new Animator[3];
            timer.whistleAnimator = Kit.Ui("whistle", timing.transform).Add<Animator>();
            timer.Timeout = Kit.Clip("timeout");
            // The award popup is built under the top bar, so it shares that canvas.
            AwardScenes.Popup(top.transform);
            Kit.Text("WorkerCountText", Kit.Canvas("WorkerCount").transform);
        }

        static CLevelController Canvas(int goals)
        {
            var canvas = Kit.Canvas("LevelCanvas");
            var t = canvas.transform;
            // A canvas of the camera's size: 1080 pixels are the 10 units the camera sees.
            ((RectTransform)t).sizeDelta = new Vector2(1920, 1080);
            // Scaling by 10/1080 makes the 1080-pixel height 10 world units and the 1920-pixel
            // width about 17.8 units.
            t.localScale = Vector3.one * (10f / 1080);
            var level = canvas.Add<CLevelController>();
            var bubble = canvas.Add<CBubble>();
            var dialog = canvas.Add<CDialog>();
            canvas.Add<InGameDialog>();
            // The cheats hand out the same five base resource sprites.
            canvas.Add<CLevelCheats>().cheatsResources = Base;
            level.end_level_clip = Kit.Clip("end_level", 3);

            var ui = Kit.Ui("InterfacePanel", t).Add<Panel>();
            // One text per base resource, named after its sprite and starting at "0".
            level.resource_text = Base.Select(s => Kit.Text(s.name, ui.transform, "0")).ToList();
            for (int i = 0; i < level.resource_text.Count; i++)
                level.resource_text[i].transform.localPosition = new Vector3(-800 + 160 * i, 480);
            Inventory(ui.transform);

            // Like every SubPanel, the menu starts inactive and names the interface panel as its
            // Parent.
            var menu = SubPanel("InGameMenu", t, ui);
            var inGameMenu = menu.gameObject.Add<InGameMenu>();
            // The menu button sits on the interface panel and opens the menu; "continue" inside
            // the menu closes it.
            Kit.Button("menu_button", ui.transform, menu, nameof(Panel.Open)).At(850, 480);
            Kit.Button("continue", menu.transform, menu, nameof(Panel.Close)).At(0, 150);
            int place = 0;
            foreach (var scene in new[] { "Restart", "MapScene", "MainMenuScene" })
                Kit.Button(scene, menu.transform, inGameMenu, nameof(InGameMenu.ShowSimplePanel), scene).At(-300 + 300 * place++, -150);
            // The menu's confirmation panel sits under the menu's "all" object and is owned by the
            // menu.
            Confirmation(Kit.Ui("all", menu.transform).transform, menu);

            var dialogPanel = SubPanel("DialogPanel", t, ui);
            var replicas = dialogPanel.gameObject.Add<ActiveReplicaController>();
            replicas.LeftReplica = Replica("LeftReplica", dialogPanel.transform);
            replicas.RightReplica = Replica("RightReplica", dialogPanel.transform);
            Kit.Button("next", dialogPanel.transform, dialog, nameof(CDialog.Next)).At(650, -450);
            Kit.Button("skip", dialogPanel.transform, dialog, nameof(CDialog.HidePanel)).At(850, -450);
            // The dialogue component is on the canvas, while the panel it shows is this inactive
            // child.
            dialog.DialogPanel = dialogPanel;

            // Made inactive before StartPanel is added, with the interface panel as its Parent, as
            // the SubPanels have.
            var start = Kit.Ui("StartPanel", t).Inactive().Add<StartPanel>().Set("Parent", ui);
            var content = Kit.Ui("Content", Kit.Ui("all", start.transform).transform).transform;
            Kit.Text("Episode", content);
            var goalTexts = Kit.Ui("Goals", content).transform;
            // Goal texts are numbered from 1: goal1, goal2 and so on.
            for (int i = 0; i < goals; i++)
                Kit.Text("goal" + (i + 1), goalTexts);
            // Play closes the start panel.
            Kit.Button("play_button", start.transform, start, nameof(Panel.Close)).At(0, -400);

            var result = SubPanel("ResultPanel", t, ui);
            var levelResult = result.gameObject.Add<CLevelResult>();
            content = Kit.Ui("Content", Kit.Ui("all", result.transform).transform).transform;
            Kit.Image("Owl", Kit.Ui("OwlPaper", content).transform).gameObject.Add<OwlHolder>();
            var medals = Kit.Ui("medals", content).transform;
            // Three medal images, medal_1 to medal_3, all hidden when built.
            for (int i = 0; i < 3; i++)
                Kit.Image("medal_" + (i + 1), medals).gameObject.SetActive(false);
            levelResult.title = Kit.Text("title", content);
            levelResult.time_text = Kit.Text("time_text", content);
            // The three result buttons sit at x -300, 0 and 300; the first two move to a scene,
            // the map button asks first through the simple panel.
            Kit.Button("continue_button", result.transform, level, nameof(CLevelController.MoveToScene), "continue_button").At(-300, -400);
            Kit.Button("Restart", result.transform, level, nameof(CLevelController.MoveToScene), "Restart").At(0, -400);
            Kit.Button("MapScene", result.transform, level, nameof(CLevelController.ShowSimplePanel), "MapScene").At(300, -400);
            // This confirmation is placed on the canvas root rather than inside the result panel,
            // yet names the result panel as its owner.
            Confirmation(t, result);

            var scroll = SubPanel("scroll_panel", t, ui);
            Kit.Text("Text", scroll.transform);
            Kit.Image("Image", scroll.transform);
            // The close button passes the "scroll_close" sprite as its argument to
            // ShowScrollPanel.
            Kit.Button("close", scroll.transform, level, nameof(CLevelController.ShowScrollPanel), Kit.Sprite("scroll_close")).At(400, 300);
            Kit.Text("first_text", SubPanel("new_puzzle_panel", t, ui).transform).gameObject.SetActive(false);
            Kit.Text("level_number_text", t);
            Kit.Go("fireworks", t);

            var objectives = Kit.Ui("Objectives", t).Add<CObjectivesController>();
            // A second "level_number_text", this one a child of the objectives object rather than
            // of the canvas.
            Kit.Text("level_number_text", objectives.transform);
            objectives.TaskReady = Kit.Clip("task_ready");
            for (int i = 0; i < goals; i++)
            {
                var text = Kit.Text("objective" + (i + 1), objectives.transform);
                // Each objective text carries a hidden tick image.
                Kit.Image("tick", text.transform).gameObject.SetActive(false);
                // The texts are appended in order, so objective1 is first in objectives_text.
                objectives.objectives_text.Add(text);
            }

            Bubble(bubble, t);
            // The income texts fly over the level and let the clicks through.
            var income = Kit.Ui("IncomeText");
            income.Add<Text>().raycastTarget = false;
            Kit.Image("icon", income.transform).raycastTarget = false;
            // Adding CIncomeText and making the object an asset gives the prefab the controller
            // instantiates.
            level.IncomeTextPrefrab = Engine.MakeAsset(income.Add<CIncomeText>());
            level.incomParent = Kit.Ui("Incomes", t).transform;
            var check = Kit.Go("CheckMark");
            check.Add<SpriteRenderer>().sprite = Kit.Sprite("check_mark");
            level.defaultCheckMark = Engine.MakeAsset(check);
            // The same pile prefab serves as every building's default income drop.
            level.defaultDropRes = Pile();
            return level;
        }

        /// <summary>
        /// Every sub panel starts inactive, as a Panel whose Parent is the given owner.
        /// </summary>
        static Panel SubPanel(string name, Transform parent, Panel owner) => Kit.Ui(name, parent).Inactive().Add<Panel>().Set("Parent", owner);

        /// <summary>"simple_panel": the question ("title") and the "yes_button" the code wires.</summary>
        static void Confirmation(Transform parent, Panel owner)
        {
            var panel = SubPanel("simple_panel", parent, owner);
            Kit.Text("title", panel.transform).At(0, 100);
            // The yes button gets no handler here; the no button closes the panel.
            Kit.Button("yes_button", panel.transform).At(-150, -100);
            Kit.Button("no_button", panel.transform, panel, nameof(Panel.Close)).At(150, -100);
        }

        static Replica Replica(string name, Transform parent)
        {
            var replica = Kit.Ui(name, parent).Add<Replica>();
            replica.root = Kit.Ui("root", replica.transform);
            replica.replicaText = Kit.Text("Text", replica.root.transform);
            replica.speakerPlace = Kit.Ui("speaker", replica.transform);
            return replica;
        }

        /// <summary>Three slots (Image, icon Image, count Text, flash) and the two ends that are no slots.</summary>
        static void Inventory(Transform parent)
        {
            var inventory = Kit.Ui("Inventory", parent).Add<CUIinventory>();
            inventory.inventory_panel = inventory.gameObject;
            for (int i = 0; i < 3; i++)
            {
                // Slots are Images named slot1 to slot3, each with an icon, a count and a flash
                // particle system.
                var slot = Kit.Image("slot" + (i + 1), inventory.transform).transform;
                Kit.Image("icon", slot);
                Kit.Text("count", slot);
                Kit.Go("flash", slot).Add<ParticleSystem>();
            }
            Kit.Image("left", inventory.transform);
            Kit.Image("right", inventory.transform);
        }

        static void Bubble(CBubble bubble, Transform parent)
        {
            // The chained assignment keeps the new UI object as the bubble's field and as b.
            var b = bubble.bubble = Kit.Ui("Bubble", parent);
            bubble.Set("Title", Kit.Text("Title", b.transform));
            foreach (var row in new[] { "NeedRow", "NeedRowDeficit", "WorkerNeedRowDeficit", "WorkerNeedRow", "IncomeRow", "NowRow", "NowRowText", "AfterRow", "AfterRowText", "LeftRow" })
                bubble.Set(row, Row(row, b.transform, row == "NowRow" || row == "AfterRow" ? 2 : 1));
            bubble.Set("Picture", Kit.Image("Picture", b.transform));
            bubble.Set("ProgressBar", Kit.Image("ProgressBar", Kit.Ui("Back", Kit.Ui("Progress", b.transform).transform).transform));
            bubble.BubleClickSound = Kit.Clip("bubble_click");
            // One sprite per enum value from 0 through E_UNKNOWN_SAMURAI, so the array index is
            // the value's int; names come from the enum name plus "_icon".
            bubble.PeopleTypeToSprite = Enumerable.Range(0, (int)E_PEOPLE_TYPE.E_UNKNOWN_SAMURAI + 1).Select(i => Kit.Sprite((E_PEOPLE_TYPE)i + "_icon")).ToArray();
        }

        /// <summary>A bubble line: its label Text, then icon and count pairs.</summary>
        static CBubbleLine Row(string name, Transform parent, int pairs)
        {
            var row = Kit.Ui(name, parent);
            Kit.Text("label", row.transform);
            for (int i = 0; i < pairs; i++)
            {
                Kit.Image("icon" + (i + 1), row.transform);
                Kit.Text("count" + (i + 1), row.transform);
            }
            return row.Add<CBubbleLine>();
        }

        /// <summary>The income pile a building drops: it jumps aside, then flies to its counter.</summary>
        static InteractableObject Pile()
        {
            // A single state with an empty name, no price or income, work time 1 and 0 workers.
            var pile = LevelObject<WorkerController>("pile", Vector3.zero, State("", Res(), Res(), 1, 0));
            pile.gameObject.Add<GetIncomController>();
            pile.gameObject.Add<Moover>();
            // A bonus gold pile takes the sprite of the pile's second SpriteRenderer.
            Kit.Go("bonus_image", pile.transform).Add<SpriteRenderer>().sprite = Kit.Sprite("gold_bonus");
            return Engine.MakeAsset(pile);
        }

        /// <summary>Road points (world positions) and edges given as pairs of point indices.</summary>
        public static CWaypoints Waypoints(Vector3[] points, params int[] edges)
        {
            var go = Kit.Go("Waypoints");
            var graph = go.Add<Graph>();
            // A vertex's index is its position in points, which is what the edge pairs refer to.
            graph.points = points.Select(p => new GraphVertice { point = p }).ToList();
            // Reads the edges two at a time; i + 1 < Length drops an unpaired last index, so
            // Level3's 20 numbers make 10 edges.
            for (int i = 0; i + 1 < edges.Length; i += 2)
                graph.edges.Add(new Edge { start = edges[i], end = edges[i + 1] });
            var waypoints = go.Add<CWaypoints>();
            var step = Kit.Go("step");
            step.Add<SpriteRenderer>().sprite = Kit.Sprite("step");
            waypoints.stepPrefab = Engine.MakeAsset(step);
            return waypoints;
        }

        /// <summary>The workers' home with its door, and the worker prefab it makes them from.</summary>
        public static CUnitController Home(Vector3 position, Vector3 door, int workers)
        {
            var home = Kit.Go("Home", position).Add<CUnitController>();
            // The door is given as its offset from the home: Level3's home at (-7.5, -3.5) with
            // door (-7, -3) gives (0.5, 0.5).
            Kit.Go("waypoint", door - position, home.transform);
            // The home makes its starting workers from the prefab Worker builds.
            home.Set("initialWorkersNumber", workers).Set("WorkerPrefrab", Worker());
            home.default_speed = 2f;
            // The debug speed is twice the default one.
            home.debug_default_speed = 4f;
            home.add_worker_sound = Kit.Clip("add_worker");
            return home;
        }

        /// <summary>
        /// A worker: CWorker, its "image" (sprite, Animator with the states and parameters CWorker
        /// uses, ToolsActivator) and the "timing" slider.
        /// </summary>
        static CWorker Worker()
        {
            var go = Kit.Go("Worker");
            // The same walk speed and idle time the Level3 hero is given.
            var worker = go.Add<CWorker>().Set("walk_speed", 1.5f).Set("idle_after_work_time", 0.5f);
            var image = Kit.Go("image", go.transform);
            image.Add<SpriteRenderer>().sprite = Kit.Sprite("worker");
            image.Add<Animator>().runtimeAnimatorController = WorkerAnimator();
            image.Add<ToolsActivator>();
            Kit.Ui("timing", go.transform).Add<Slider>();
            return Engine.MakeAsset(worker);
        }

        /// <summary>
        /// Layer 0 walks and rests at home, layer 1 follows the task (a worker is free in GoBack or
        /// InHome), layer 2 plays the work animation the building names.
        /// </summary>
        public static AnimatorSpec WorkerAnimator()
        {
            // The triggers, floats and bools the worker's code sets; the layers below use only
            // some of them as conditions.
            var spec = new AnimatorSpec("worker")
                .Trigger("GoToWork", "ResetTask", "FinishWork", "EnemyHit", "EnemyMagick", "Arived", "ArivedHome", "Kill", "EnemyFree", "Win", "SadWin", "Fight")
                .Float("Speed").Float("isBag").Float("Direction").Bool("isLadderUp").Bool("isLadderDown").Bool("isPortal");
            // The first layer walks on GoToWork or ResetTask and is back in InHome on ArivedHome.
            var walk = spec.Layer("Base Layer").State("InHome").State("Walk");
            walk.Transition(null, "Walk").When("GoToWork");
            walk.Transition(null, "Walk").When("ResetTask");
            walk.Transition("Walk", "InHome").When("ArivedHome");
            // The task layer goes GoToWork, Work, GoBack, InHome; ResetTask sends it to GoBack
            // from where the transition is drawn.
            var task = spec.Layer("Task").State("InHome").State("GoToWork").State("Work").State("GoBack");
            task.Transition(null, "GoToWork").When("GoToWork");
            task.Transition("GoToWork", "Work").When("Arived");
            task.Transition("Work", "GoBack").When("FinishWork");
            task.Transition(null, "GoBack").When("ResetTask");
            task.Transition("GoBack", "InHome").When("ArivedHome");
            // The work layer drops back to Idle when work finishes or the task is reset.
            var work = spec.Layer("Work").State("Idle").State("work");
            work.Transition("work", "Idle").When("FinishWork");
            work.Transition("work", "Idle").When("ResetTask");
            return spec;
        }

        /// <summary>A state: its price, income, work time and how many workers it needs; its events can be wired at once.</summary>
        public static State State(string name, ResourceList price, ResourceList income, float workTime, int workers = 1) => new State
        {
            StateName = name,
            Price = new StagePrice { Resources = price },
            Incom = new StageIncom { Resources = income },
            RequiredWorkers = Enumerable.Repeat(new RequiredWorker { workerType = E_PEOPLE_TYPE.E_WORKER, Animation = "work" }, workers).ToList(),
            WorkTime = workTime,
            interaction = new Interaction { StartWorkingInteraction = new UnityEvent(), StartInteraction = new UnityEventFloat(), EndInteraction = new UnityEvent() }
        };

        /// <summary>
        /// A building the player clicks: its states (after the last one it goes back to cycleIndex,
        /// -1 for done), the bubble with its progress, and the income it drops as piles.
        /// </summary>
        public static InteractableObject Building(string name, Vector3 position, int cycleIndex, params State[] states)
        {
            var building = LevelObject<WorkerController>(name, position, states);
            // The index the state list goes back to after its last state; -1 leaves the object
            // done.
            building.GetComponent<StateController>().CycleIndex = cycleIndex;
            var interaction = building.GetComponent<InteractionController>();
            // Looks up the interaction's UnityEvent field by name and wires it to the target's
            // method.
            void On(string evt, Object target, string method) => Kit.Wire((UnityEventBase)Kit.Get(interaction, evt), target, method);
            On("MouseEnterInteraction", interaction, nameof(InteractionController.ShowBubble));
            // A left click starts the building's interaction; a right click cancels it through its
            // worker controller.
            On("MouseLeftDownInteraction", building, nameof(InteractableObject.HandleInteraction));
            On("MouseRightDownInteraction", building.GetComponent<WorkerController>(), nameof(WorkerController.CancelInteraction));
            On("MouseExitInteraction", interaction, nameof(InteractionController.HideBubble));
            // The bubble's progress bar follows this same building.
            building.gameObject.Add<GiveBubbleProgresbar>().Set("targetObject", building);
            building.gameObject.Add<DropIncomController>();
            return building;
        }

        /// <summary>The parts every level object has, with T as its worker controller; a dangerWeight of 0 keeps its road point free.</summary>
        public static InteractableObject LevelObject<T>(string name, Vector3 position, params State[] states) where T : WorkerController
        {
            var go = Kit.Go(name, position);
            // Every object starts with a "name_title" title and dangerWeight 0; Level3's bandit
            // sets 1 after this, and its trees reset Name and NameTitle.
            var obj = go.Add<InteractableObject>().Set("nameTitle", name + "_title").Set("dangerWeight", 0);
            obj.Name = name;
            // The states are copied into a list, in the order given, which is the order the object
            // passes through them.
            go.Add<StateController>().Set("states", states.ToList());
            go.Add<T>();
            go.Add<InteractionController>();
            // The 1.5-unit square collider is what takes the clicks; Level3 sets the mist's
            // collider size after this.
            go.Add<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            var image = Kit.Go("image", go.transform);
            // The sprite is looked up by the object's name, as "forest" or "sawmill".
            image.Add<SpriteRenderer>().sprite = Kit.Sprite(name);
            image.Add<HitImage>();
            return obj;
        }
    }
}
