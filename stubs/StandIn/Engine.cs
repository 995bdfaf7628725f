// Stand-in for the Unity player loop: the host resets the engine, registers scenes and assets, and steps frames.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public const float FixedStep = 1f / 30f;
        public static int FrameCount { get; private set; }
        /// <summary>Exceptions thrown by game code, as Unity logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Where Debug output goes (kind, text); null keeps it quiet.</summary>
        public static Action<string, string> Output;

        internal static event Action BeforeUpdate;
        internal static event Action AfterCoroutines;
        internal static event Action OnReset;

        /// <summary>A fresh engine: every object destroyed, registries, time, input and screen cleared.</summary>
        public static void Reset(string persistentDataPath, int desktopWidth = 1920, int desktopHeight = 1080)
        {
            Lifecycle.Reset();
            Scheduler.Reset();
            Scenes.builders.Clear();
            Scenes.Reset();
            Resources.assets.Clear();
            PlayerPrefs.values.Clear();
            Input.Reset();
            Time.Reset();
            Screen.Reset(desktopWidth, desktopHeight);
            Cursor.current = null;
            Application.persistentDataPath = persistentDataPath;
            Application.quitRequested = false;
            UnityEngine.Random.InitState(0);
            Exceptions.Clear();
            FrameCount = 0;
            OnReset?.Invoke();
        }

        public static void RegisterScene(string name, Action builder) => Scenes.builders[name] = builder;

        public static void RegisterResource(string path, Object asset) => Resources.assets[path] = asset;

        /// <summary>Runs code that makes objects with Awake and OnEnable held back until it ends, as a scene load does.</summary>
        public static void Build(Action builder) => Lifecycle.Build(builder);

        /// <summary>Makes a hierarchy a prefab: it never wakes and is not found in scenes; Instantiate clones it.</summary>
        public static T MakeAsset<T>(T prefab) where T : Object
        {
            var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
            Lifecycle.MarkAsset(go);
            return prefab;
        }

        /// <summary>Wires a persistent (inspector) call; an argument makes it a static-argument call.</summary>
        public static void Wire(UnityEventBase evt, Object target, string method, object argument = null) => evt.AddPersistent(target, method, argument);

        /// <summary>Loads a scene now, as the first scene of a build is loaded.</summary>
        public static void LoadScene(string name) => Scenes.Load(name);

        public static IEnumerable<GameObject> Roots() => Lifecycle.LiveObjects();

        /// <summary>One frame of the player loop.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.Advance(FixedStep);
            Input.BeginFrame();
            Lifecycle.RunStarts();
            BeforeUpdate?.Invoke();
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            Scheduler.Resume();
            Scenes.Tick(false);
            AfterCoroutines?.Invoke();
            Lifecycle.Broadcast("LateUpdate");
            Lifecycle.ProcessDestroyQueue();
            Scenes.Tick(true);
            Scheduler.EndOfFrame();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Wait(float seconds) => Step(Math.Max(1, (int)Math.Round(seconds / FixedStep)));

        internal static void Write(string kind, object message) => Output?.Invoke(kind, message?.ToString() ?? "Null");

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Output?.Invoke("exception", e.ToString());
        }
    }
}
