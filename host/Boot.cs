using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using game;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the Unity player does before the first scene: a fresh engine, the assets that
    /// Resources.Load asks for, one builder per scene, the game's start method, then LogoScene.
    /// </summary>
    public static class Boot
    {
        /// <summary>Scene name to builder: every static method marked [Scene].</summary>
        public static readonly Dictionary<string, Action> Scenes = typeof(Boot).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public))
            .SelectMany(m => m.GetCustomAttributes<SceneAttribute>().Select(a => (a.Name, m)))
            .ToDictionary(s => s.Name, s => (Action)(() => s.m.Invoke(null, s.m.GetParameters().Length == 0 ? null : new object[] { s.Name })));

        public static void Start(BUILDS_TYPE flags, string dataDir)
        {
            Engine.Reset(dataDir);
            Directory.CreateDirectory(dataDir);
            GameController.CurrentLevelNumber = 1;
            Engine.Build(() =>
            {
                foreach (var m in typeof(Boot).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public)).Where(m => m.IsDefined(typeof(AssetsAttribute))))
                    m.Invoke(null, new object[] { flags });
            });
            foreach (var scene in Scenes)
                Engine.RegisterScene(scene.Key, scene.Value);
            RunStartMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            Engine.LoadScene("LogoScene");
            RunStartMethods(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunStartMethods(RuntimeInitializeLoadType when)
        {
            var methods = typeof(GameController).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when);
            foreach (var m in methods)
                m.Invoke(null, null);
        }
    }
}

namespace Host
{
    /// <summary>Marks a static builder of the named scene; a builder may take the scene's name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SceneAttribute : Attribute
    {
        public readonly string Name;
        public SceneAttribute(string name) => Name = name;
    }

    /// <summary>Marks a static method that registers assets for Resources.Load; it takes the build flags.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AssetsAttribute : Attribute { }
}
