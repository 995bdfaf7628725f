using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// level_2, the creek: the house grows the crew (capped by the level's home upgrades), a plot
    /// becomes what the player picks on the building panel, the sawmill takes a worker a slot, the
    /// apple tree is shaken by clicks, a settler waits at his tent, the dock sends workers away for
    /// gold, the bridge stays locked until both chests give their bolts, the market's timer opens
    /// a fair that shuts the stall while it lasts, and the level's puzzle piece lies in a corner.
    /// Goals: the bridge and 50 wood.
    /// </summary>
    public static class Level2
    {
        [Assets]
        public static void Register(BUILDS_TYPE flags)
        {
            Engine.RegisterResource("Dialog/level_2", LevelKit.Dialog("level_2_dialog_", "Sheriff", "Mayor", "Sheriff"));
            LevelKit.Owl(2);
        }

        [Scene("level_2")]
        public static void Build()
        {
            var (food, wood, gold, mail) = (LevelKit.Base[0], LevelKit.Base[1], LevelKit.Base[3], Kit.Sprite("mail"));
            var (config, level) = LevelKit.Common(LevelKit.Res(20, 30, 0, 10), new[] { LevelKit.Objective("bridge"), LevelKit.Objective(wood, 50) });
            config.home_upgrade_count = 1;
            level.GetComponent<InGameDialog>().endLevelDialog = LevelKit.Dialog("level_2_end_", "Mayor");
            ChoicePanel(level.transform);
            LevelKit.Waypoints(new[] { new Vector3(-7, -3), new Vector3(-4, -3), new Vector3(-1, -3), new Vector3(2, -3), new Vector3(4, -3), new Vector3(7, -3),
                new Vector3(-6, 0.5f), new Vector3(-3, 0.5f), new Vector3(0, 0.5f), new Vector3(2.5f, 0.5f), new Vector3(5, 0.5f) },
                0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 0, 6, 6, 7, 7, 8, 8, 9, 9, 10, 2, 8, 4, 10);
            var units = LevelKit.Home(new Vector3(-7.5f, -3.8f), new Vector3(-7, -3), 3);

            // Each stage of the house brings a worker; the level allows one upgrade, so the third stage goes.
            var stages = new[] { LevelKit.State("build", Res(0, 10), Res(), 2), LevelKit.State("extend", Res(0, 20), Res(), 3), LevelKit.State("extend", Res(0, 30), Res(), 3) };
            foreach (var stage in stages)
                Kit.Wire(stage.interaction.EndInteraction, units, nameof(CUnitController.AddWorker));
            var house = LevelKit.Building("house", new Vector3(-6, 1.8f), -1, stages);
            house.gameObject.Add<GiveHomeResourcesBubble>().Set("BuildingIncom", Kit.Sprite("settler")).Set("Values", new[] { 0, 1, 2, 3 }).Set("MailIncom", mail);
            house.gameObject.Add<UpgradeLimiter>().Set("type", E_UPGRADE_TYPE.E_HOME_UPGRADE).Set("IsAddFinalState", false).Set("FinalState", LevelKit.State("", Res(), Res(0, 0, 0, 5), 0));
            var icon = Kit.Go("icon", new Vector3(0, 1.1f), house.transform);
            icon.Add<SpriteRenderer>();
            icon.Add<IconController>().Set("FirstSmallSprite", Kit.Sprite("build_small")).Set("FirstBigSprite", Kit.Sprite("build_big"))
                .Set("SecondSmallSprite", Kit.Sprite("upgrade_small")).Set("SecondBigSprite", Kit.Sprite("upgrade_big"));
            Bar("timebar", icon.transform);

            LevelKit.Building("farm", new Vector3(-3, 1.8f), 0, LevelKit.State("harvest", Res(), Res(10), 3));

            var sawmill = Obj<BuildingWorkerController>("sawmill", -1, -1.7f, 0, LevelKit.State("saw", Res(), Res(0, 5), 4, 3));
            var crew = sawmill.GetComponent<BuildingWorkerController>();
            Click(sawmill, crew, nameof(BuildingWorkerController.Click));
            On(crew, "OnWorkEnd", crew, nameof(WorkerController.StartWork));
            sawmill.gameObject.Add<BuildIncomController>().Set("BuidingImage", sawmill.GetComponentInChildren<HitImage>());
            // The first slot's icon, below the left end; each Upgrade clones it 0.5 to the right, and a click on one calls its slot.
            var slot = Kit.Go("WorkerIcon", new Vector3(-0.5f, -1), sawmill.transform.Find("image"));
            slot.Add<SpriteRenderer>().sprite = Kit.Sprite("worker_slot");
            slot.Add<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            On(slot.Add<OnMouseEventHolder>(), "OnMouseUpEvent", crew, nameof(BuildingWorkerController.Click));

            // The plot becomes a mill (+50% food), a post office (+50% mail) or a smithy (a sawmill
            // slot and faster workers), twice; then it closes.
            var plot = Obj<WorkerController>("plot", 0, 1.8f, 0, LevelKit.State("override", Res(0, 10), Res(), 3));
            var bonus = plot.gameObject.Add<BonusInterface>().Set("value", 50f);
            var post = plot.gameObject.Add<ResourseProfitChanger>();
            post.Resourse = mail;
            var mill = LevelKit.State("plot_mill", Res(0, 10), Res(10), 3);
            Kit.Wire(mill.interaction.EndInteraction, bonus, nameof(BonusInterface.AddBonusResIncomByValue), food);
            var office = LevelKit.State("plot_post", Res(0, 10), Res(0, 0, 0, 5), 3);
            Kit.Wire(office.interaction.EndInteraction, post, nameof(ResourseProfitChanger.AddBonusIncomePercent), 50);
            var smithy = LevelKit.State("plot_smithy", Res(0, 10, 0, 5), Res(0, 0, 0, 0, 5), 3);
            Kit.Wire(smithy.interaction.EndInteraction, crew, nameof(BuildingWorkerController.Upgrade));
            Kit.Wire(smithy.interaction.EndInteraction, units, nameof(CUnitController.SpeedUp), 0.5f);
            var choice = plot.gameObject.Add<MultipleStateChoice>().Set("isIncomShow", true);
            choice.Cases = new() { mill, office, smithy };
            Click(plot, choice, nameof(MultipleStateChoice.ShowBuildingPanel));
            plot.gameObject.Add<DropIncomController>();
            On(plot.gameObject.Add<CycleLimiter>().Set("Count", 2), "OnLimitReach", plot.GetComponent<InteractionController>(), "set_IsInteractionDisabled", true);
            var uses = Kit.Go("uses", new Vector3(0.6f, 0.6f), plot.transform);
            uses.Add<SpriteRenderer>();
            uses.Add<CImageHolder>().Sprites = Enumerable.Range(0, 3).Select(i => Kit.Sprite("uses_" + i)).ToList();
            plot.gameObject.Add<GiveBubble>().Set("Texts", new[] { "plot_now", "plot_after" });

            // The apple tree: a click on it, or on its picture (which shakes), counts a shake.
            var tree = Obj<ClickerWorkerController>("apple_tree", -4, -1.7f, 0, LevelKit.State("shake", Res(2), Res(10), 4, 0));
            var clicker = tree.GetComponent<ClickerWorkerController>();
            Click(tree, clicker, nameof(ClickerWorkerController.OnClick));
            tree.gameObject.Add<DropIncomController>();
            Kit.Go("ClickFX", tree.transform).Add<ParticleSystem>();
            var picture = tree.transform.Find("image").gameObject;
            var shake = new AnimatorSpec("apple_tree").Trigger("Click");
            shake.Layer("Base Layer").State("Idle").State("Shake").Transition(null, "Shake").When("Click");
            picture.Add<Animator>().runtimeAnimatorController = shake;
            picture.Add<ClickAnimationProvider>().onActiveAnimatorClickEvent = Event(clicker, nameof(ClickerWorkerController.OnClick));

            // The settler walks out of his tent; paying for him sends him home to the crew.
            var hire = LevelKit.State("hire", Res(10), Res(), 1, 0);
            var tent = LevelKit.Building("tent", new Vector3(2.5f, 2), -1, hire);
            var settler = tent.gameObject.Add<WorkerGenerator>().Set("WorkerPrefab", Kit.Get(units, "WorkerPrefrab"))
                .Set("GeneratePosition", Kit.Go("door", new Vector3(0.4f, -0.6f), tent.transform).transform);
            On(tent, "StartupInteraction", settler, nameof(WorkerGenerator.CreateWorker));
            On(tent, "StartupInteraction", tent.GetComponent<InteractionController>(), "set_IsInteractionDisabled", true);
            Kit.Wire(hire.interaction.EndInteraction, settler, nameof(WorkerGenerator.AddWorker));

            // Each voyage takes its sailor away for good, and the dock sails twice.
            var dock = Obj<ConsumeWorkerController>("dock", 6.5f, -4.2f, 0, LevelKit.State("voyage", Res(), Res(0, 0, 0, 20), 3));
            Click(dock, dock, nameof(InteractableObject.HandleInteraction));
            dock.gameObject.Add<DropIncomController>();
            dock.gameObject.Add<StateLimiter>().Set("Count", 2).Set("StateName", "voyage");

            var bolt = Kit.Sprite("bolt");
            var chests = new[] { new Vector3(-5.3f, -4.3f), new Vector3(1, -4.3f) }
                .Select((p, i) => LevelKit.Building("chest" + (i + 1), p, -1, LevelKit.State("open", Res(), LevelKit.Res(bolt, 1), 2))).ToList();
            chests.ForEach(c => c.NameTitle = "chest_title");
            var repair = LevelKit.State("repair", Res(0, 20, 0, 10), Res(), 4);
            repair.Price.SpecialRequirementsSprite = Kit.Sprite("bridge_lock");
            var bridge = LevelKit.Building("bridge", new Vector3(3.2f, -2.2f), -1, repair);
            bridge.gameObject.Add<InteractableBlocker>().Set("Blockers", chests);
            foreach (var part in new[] { "Arrow", "fx-build-up", "icon", "GoldFX" })
                Kit.Go(part, bridge.transform).SetActive(false);
            Kit.Text("Text", Kit.Ui("counter", bridge.transform).transform);
            bridge.gameObject.Add<FXActivator>().Set("OnStagesCompleteFX", Engine.MakeAsset(Kit.Go("fireworks_fx").Add<ParticleSystem>())).Set("OnStagesCompleteClip", Kit.Clip("bridge_done"));

            var pick = LevelKit.State("pick", Res(), Res(), 0.5f, 0);
            var piece = Obj<WorkerController>("puzzle_piece", 7.8f, 4, -1, pick);
            Click(piece, piece, nameof(InteractableObject.HandleInteraction));
            // Picked up, it vanishes and takes no more clicks; it stays active for the panel's timer.
            Kit.Wire(pick.interaction.EndInteraction, piece.transform.Find("image").gameObject, nameof(GameObject.SetActive), false);
            Kit.Wire(pick.interaction.EndInteraction, piece.GetComponent<InteractionController>(), "set_IsInteractionDisabled", true);
            piece.gameObject.Add<PuzzlePart>();

            Market(gold);
        }

        /// <summary>
        /// The market: the stall's first accepted order starts a 15 s timer; then the fair opens
        /// and shuts the stall until a worker has run it, its lamps blinking meanwhile, and every
        /// fair adds 2 gold to each later gold income.
        /// </summary>
        static void Market(Sprite gold)
        {
            var market = Kit.Go("market", new Vector3(5.5f, 3.5f));
            // The clock's face and hand are put out when the time is up; the bar shows the time gone.
            var clock = Kit.Go("main_image", market.transform).transform;
            foreach (var part in new[] { "clock", "hand" })
                Kit.Go(part, clock).Add<SpriteRenderer>().sprite = Kit.Sprite("fair_" + part);
            var timer = market.Add<TimerAction>();
            (timer.CountTime, timer.IsPause, timer.IsPauseAfterCount) = (15, true, true);
            Kit.Wire(timer.InCount, Bar("bar", market.transform), nameof(CTimeBar.SetFilling));
            var lamps = Kit.Go("lamps", market.transform);
            lamps.Add<SpriteRenderer>().sprite = Kit.Sprite("lamps");
            lamps.SetActive(false);
            var chain = market.Add<ChainOfInteraction>();
            (chain.IsLoop, chain.Times) = (true, new[] { 1f, 1f });
            chain.Interactions = new[] { Event(lamps, nameof(GameObject.SetActive), true), Event(lamps, nameof(GameObject.SetActive), false) };

            var stall = LevelKit.Building("stall", new Vector3(4.5f, 2.3f), 0, LevelKit.State("trade", Res(5), Res(0, 0, 0, 10), 3));
            stall.transform.SetParent(market.transform, true);
            On(stall.gameObject.Add<InteractionEventInterface>(), "OnInteractionStart", timer, nameof(TimerAction.PlayTimer));

            var celebrate = LevelKit.State("celebrate", Res(), Res(), 3);
            var fair = Obj<WorkerController>("fair", 6.5f, 2.3f, 0, celebrate);
            fair.transform.SetParent(market.transform, true);
            Click(fair, fair, nameof(InteractableObject.HandleInteraction));
            var extra = fair.gameObject.Add<AdditionalStateActivator>();
            var cheer = fair.gameObject.Add<ResourseProfitChanger>();
            cheer.Resourse = gold;
            On(fair, "StartupInteraction", fair.gameObject, nameof(GameObject.SetActive), false);
            Kit.Wire(timer.AfterCount, fair.gameObject, nameof(GameObject.SetActive), true);
            Kit.Wire(timer.AfterCount, extra, nameof(AdditionalStateActivator.SetAdditionalStateActive));
            Kit.Wire(celebrate.interaction.StartWorkingInteraction, chain, nameof(ChainOfInteraction.StartInteraction));
            Kit.Wire(celebrate.interaction.EndInteraction, chain, nameof(ChainOfInteraction.StopInteraction));
            Kit.Wire(celebrate.interaction.EndInteraction, lamps, nameof(GameObject.SetActive), false);
            Kit.Wire(celebrate.interaction.EndInteraction, cheer, nameof(ResourseProfitChanger.AddBonusIncomeResource), 2);
            Kit.Wire(celebrate.interaction.EndInteraction, extra, nameof(AdditionalStateActivator.SetAdditionalStateDisabled));
        }

        static ResourceList Res(params int[] counts) => LevelKit.Res(counts);

        /// <summary>A level object with T as its worker controller: hovering shows its bubble and progress, a right click cancels; its left click is wired apart.</summary>
        static InteractableObject Obj<T>(string name, float x, float y, int cycleIndex, State state) where T : WorkerController
        {
            var obj = LevelKit.LevelObject<T>(name, new Vector3(x, y), state);
            obj.GetComponent<StateController>().CycleIndex = cycleIndex;
            var interaction = obj.GetComponent<InteractionController>();
            On(interaction, "MouseEnterInteraction", interaction, nameof(InteractionController.ShowBubble));
            On(interaction, "MouseRightDownInteraction", obj.GetComponent<T>(), nameof(WorkerController.CancelInteraction));
            On(interaction, "MouseExitInteraction", interaction, nameof(InteractionController.HideBubble));
            obj.gameObject.Add<GiveBubbleProgresbar>().Set("targetObject", obj);
            return obj;
        }

        static void Click(InteractableObject obj, Object target, string method) => On(obj.GetComponent<InteractionController>(), "MouseLeftDownInteraction", target, method);

        /// <summary>Wires a serialized event of the owner, at any access level.</summary>
        static void On(Object owner, string evt, Object target, string method, object arg = null) => Kit.Wire((UnityEventBase)Kit.Get(owner, evt), target, method, arg);

        static UnityEvent Event(Object target, string method, object arg = null)
        {
            var e = new UnityEvent();
            Kit.Wire(e, target, method, arg);
            return e;
        }

        /// <summary>A time bar: a sprite whose width shows the share done.</summary>
        static CTimeBar Bar(string name, Transform parent)
        {
            var bar = Kit.Go(name, new Vector3(0, -0.3f), parent);
            var renderer = bar.Add<SpriteRenderer>();
            renderer.sprite = Kit.Sprite("time_bar");
            renderer.size = new Vector2(1, 0.1f);
            return bar.Add<CTimeBar>();
        }

        /// <summary>
        /// The building panel on the level canvas: three radial buttons, each with its picture and
        /// the enter and exit entries that the panel fills when it opens.
        /// </summary>
        static void ChoicePanel(Transform canvas)
        {
            var panel = Kit.Ui("BuildingPanel", canvas);
            panel.transform.position = new Vector3(-20, -20, 100);
            panel.Add<BuildingPanel>();
            for (int i = 1; i <= 3; i++)
            {
                var button = Kit.Button("choice" + i, panel.transform);
                Kit.Image("picture", button.transform);
                var trigger = button.gameObject.Add<EventTrigger>();
                trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
                trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit });
            }
        }
    }
}
