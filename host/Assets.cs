using System.Collections.Generic;
using game;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The assets that Resources.Load asks for, made in code; art and sounds are blank placeholders.
    /// </summary>
    public static class Assets
    {
        [Assets]
        public static void Register(BUILDS_TYPE flags)
        {
            var config = ScriptableObject.CreateInstance<GameControllerConfig>();
            config._buildsType = flags;
            config.BuildLanguage = BUILD_LANG.ENG;
            config._gameCursor = Kit.Texture("game_cursor");
            Engine.RegisterResource("GameControllerConfig", config);

            var sounds = ScriptableObject.CreateInstance<SoundManagerConfig>();
            sounds.MainMenu = Kit.Clip("MainMenu", 120);
            sounds.SettingSounds = new List<AudioClip> { Kit.Clip("level_music_1", 120), Kit.Clip("level_music_2", 120) };
            sounds.ButtonClickClip = Kit.Clip("button_click", 0.2f);
            sounds.ButtonPointerEnter = Kit.Clip("button_enter", 0.2f);
            sounds.StartWorkingObject = Kit.Clip("start_working", 0.5f);
            sounds.EndCookingFood = Kit.Clip("end_cooking", 0.5f);
            Engine.RegisterResource("SoundManagerConfig", sounds);

            var warning = Kit.Canvas("ErrorScreenSizeMessagePanel");
            Kit.Text("Message", warning.transform, "ErrorScreenSizeMessage");
            Engine.RegisterResource("ErrorScreenSizeMessagePanel", Engine.MakeAsset(warning));
        }
    }
}
