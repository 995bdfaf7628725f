/*
 * Builds level_1. LevelKit.Common makes the level with its starting resources, the castle and
 * four-tool goals and the worker and time skills, and then the path, home and three buildings are
 * placed. A tutorial canvas follows with five hints linked through nextHint, pointing their arrows
 * at buildings or menu buttons. Last, the guide from Extras is built into the scene and hung on
 * the in-game menu.
 */
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// level_1, a small real level: a farm and a workshop feed the castle. Goals: the castle and
    /// four tools. The worker skill makes the castle cheaper, the time skill gives 15 s more for
    /// the medals; repairing the workshop opens a story scroll. Its tutorial leads through the
    /// farm, the menu, the workshop and the castle; the menu opens the guide at this level.
    /// </summary>
    public static class Level1
    {
        [Scene("level_1")]
        public static void Build()
        {
            var tools = Kit.Sprite("tools");
            var (_, level) = LevelKit.Common(LevelKit.Res(10), new[] { LevelKit.Objective("castle"), LevelKit.Objective(tools, 4) }, SkillType.bonus_worker, SkillType.bonus_time);
            level.GetComponent<InGameDialog>().endLevelDialog = LevelKit.Dialog("level_1_end_", "Mayor");
            // The cheat list is the base resources plus tools.
            level.GetComponent<CLevelCheats>().cheatsResources = LevelKit.Base.Append(tools).ToArray();
            LevelKit.Waypoints(new[] { new Vector3(-6, -3), new Vector3(-3, -3), new Vector3(0, -3), new Vector3(3, -3), new Vector3(-3, 0), new Vector3(1, 1) },
                0, 1, 1, 2, 2, 3, 1, 4, 2, 5, 4, 5);
            LevelKit.Home(new Vector3(-6.5f, -3.5f), new Vector3(-6, -3), 2);
            var farm = LevelKit.Building("farm", new Vector3(-3, 0.8f), 0, LevelKit.State("harvest", LevelKit.Res(), LevelKit.Res(10), 2));
            var repair = LevelKit.State("repair", LevelKit.Res(5), LevelKit.Res(), 2);
            // Wired to the repair's EndInteraction, so the scroll shows when the repair ends, not
            // after work cycles.
            Kit.Wire(repair.interaction.EndInteraction, level, nameof(CLevelController.ShowScrollPanel), Kit.Sprite("Scroll_level_1"));
            // Each work cycle yields 2 tools, so the 4-tool goal takes two cycles.
            var work = LevelKit.State("work", LevelKit.Res(5), LevelKit.Res(0, 10) + LevelKit.Res(tools, 2), 3);
            var workshop = LevelKit.Building("workshop", new Vector3(3.5f, -2.2f), 1, repair, work);
            var castle = LevelKit.Building("castle", new Vector3(1, 2), -1, LevelKit.State("build", LevelKit.Res(10, 20), LevelKit.Res(), 4));

            var menu = level.transform.Find("InGameMenu");
            var canvas = Kit.Canvas("TutorialCanvas");
            // The scale maps 1080 canvas units to 10 world units.
            canvas.transform.localScale = Vector3.one * (10f / 1080);
            var control = canvas.Add<CTutorialControl>();
            var arrow = Kit.Ui("TutorialArrow");
            // The arrow bobs over what it points at and lets the clicks through to it.
            Kit.Image("arrow", arrow.transform).raycastTarget = false;
            var arrowPrefab = Engine.MakeAsset(arrow.Add<CTutorialArrow>());
            // A hint's first child is its image panel (at y 300, 800x200), which holds the text
            // for key level_1_hint_n. The skip, off and close buttons are put on it through
            // GetChild(0).
            CTutorialHint Hint(int n, ResourceList needToStart, params TutorialArrowConfig[] arrows)
            {
                var h = Kit.Ui("hint" + n, canvas.transform).Add<CTutorialHint>();
                h.needToStart = needToStart;
                h.TutorialArrowConfigs = arrows;
                h.TutorialArrowPrefrab = arrowPrefab;
                Kit.Text("text", Kit.Image("image", h.transform).At(0, 300, 800, 200).transform, TextReplaceController.GetTextByKey("level_1_hint_" + n));
                return h;
            }
            TutorialArrowConfig At(InteractableObject target, int stopCount) => new TutorialArrowConfig { universalObject = target, stopCount = stopCount };

            var first = Hint(1, LevelKit.Res(), At(farm, 1));
            Kit.Button("skip", first.transform.GetChild(0), first, nameof(CTutorialHint.SkipTutorial)).At(230, -50);
            Kit.Button("off", first.transform.GetChild(0), control, nameof(CTutorialControl.OffTutorial)).At(350, -50);
            // Hint 2 points first at the object named menu_button, then at the menu's continue
            // button, each with stopCount 1.
            var hint = first.nextHint = Hint(2, LevelKit.Res(),
                new TutorialArrowConfig { tipObjectName = "menu_button", stopCount = 1 },
                new TutorialArrowConfig { tipButton = menu.Find("continue").GetComponent<Button>(), stopCount = 1 });
            hint.isPanelTutorial = true;
            hint = hint.nextHint = Hint(3, LevelKit.Res(5), At(workshop, 2));
            // Hint 4 has no arrows. It has a 4 s timeToEnd and needToEnd of 4 tools, matching the
            // goal.
            hint = hint.nextHint = Hint(4, LevelKit.Res(), new TutorialArrowConfig[0]);
            hint.timeToEnd = 4;
            hint.needToEnd = LevelKit.Res(tools, 4);
            hint.SkipOnEasi = true;
            Kit.Button("close", hint.transform.GetChild(0), hint, nameof(CTutorialHint.hideHint)).At(350, -50);
            hint.nextHint = Hint(5, LevelKit.Res(7, 14), At(castle, 1));

            Extras.Guide();
            // The path uses the names Extras.Guide gives, so the lookup must come before the
            // rename. It must also come before the panel is deactivated, since GameObject.Find
            // skips inactive objects.
            var guide = GameObject.Find("Canvas/GuidePanel");
            guide.transform.parent.name = "GuideCanvas";
            // The guide's Panel gets the menu's Panel as Parent. Its close button calls Close, and
            // a new guide button on the menu, at y -300, calls Open.
            var guidePanel = guide.Add<Panel>().Set("Parent", menu.GetComponent<Panel>());
            Kit.Button("close", guide.transform, guidePanel, nameof(Panel.Close));
            Kit.Button("guide", menu, guidePanel, nameof(Panel.Open)).At(0, -300);
            guide.SetActive(false);
        }
    }
}
