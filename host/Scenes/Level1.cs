using game;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// level_1, a small real level: a farm and a workshop feed the castle. Goals: the castle and
    /// four tools. The worker skill makes the castle cheaper, the time skill gives 15 s more for
    /// the medals; repairing the workshop opens a story scroll.
    /// </summary>
    public static class Level1
    {
        [Scene("level_1")]
        public static void Build()
        {
            var tools = Kit.Sprite("tools");
            var (_, level) = LevelKit.Common(LevelKit.Res(10), new[] { LevelKit.Objective("castle"), LevelKit.Objective(tools, 4) }, SkillType.bonus_worker, SkillType.bonus_time);
            level.GetComponent<InGameDialog>().endLevelDialog = LevelKit.Dialog("level_1_end_", "Mayor");
            LevelKit.Waypoints(new[] { new Vector3(-6, -3), new Vector3(-3, -3), new Vector3(0, -3), new Vector3(3, -3), new Vector3(-3, 0), new Vector3(1, 1) },
                0, 1, 1, 2, 2, 3, 1, 4, 2, 5, 4, 5);
            LevelKit.Home(new Vector3(-6.5f, -3.5f), new Vector3(-6, -3), 2);
            LevelKit.Building("farm", new Vector3(-3, 0.8f), 0, LevelKit.State("harvest", LevelKit.Res(), LevelKit.Res(10), 2));
            var repair = LevelKit.State("repair", LevelKit.Res(5), LevelKit.Res(), 2);
            Kit.Wire(repair.interaction.EndInteraction, level, nameof(CLevelController.ShowScrollPanel), Kit.Sprite("Scroll_level_1"));
            var work = LevelKit.State("work", LevelKit.Res(5), LevelKit.Res(0, 10) + LevelKit.Res(tools, 2), 3);
            LevelKit.Building("workshop", new Vector3(3.5f, -2.2f), 1, repair, work);
            LevelKit.Building("castle", new Vector3(1, 2), -1, LevelKit.State("build", LevelKit.Res(10, 20), LevelKit.Res(), 4));
        }
    }
}
