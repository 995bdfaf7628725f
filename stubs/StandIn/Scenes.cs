// Stand-in for the Unity player's scene loading: unload the old scene, build the new one, raise sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace StandIn
{
    internal static class Scenes
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        static int nextHandle = 1;
        internal static Scene Current;
        internal static readonly Scene DontDestroy = new Scene { handle = -1, sceneName = "DontDestroyOnLoad" };

        internal static void Reset()
        {
            loading.Clear();
            Current = new Scene { handle = nextHandle++, sceneName = "" };
            SceneManager.Reset();
        }

        internal static void Queue(AsyncOperation op)
        {
            if (!builders.ContainsKey(op.sceneName))
            {
                Debug.LogError("Scene '" + op.sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            loading.Add(op);
        }

        /// <summary>Async loads advance a third a frame; a load that may activate replaces the scene.</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (var op in loading.ToArray())
            {
                if (op.immediate != endOfFrame)
                    continue;
                // Progress rises by a fixed 0.3 each frame, so an async load can activate on its
                // third frame, while in Unity the pace follows the actual loading work.
                if (!op.immediate)
                    op.loaded += 0.3f;
                if ((op.immediate || op.loaded >= 0.9f) && op.allowSceneActivation)
                {
                    loading.Remove(op);
                    Load(op.sceneName);
                    op.isDone = true;
                }
            }
        }

        internal static void Load(string name)
        {
            Lifecycle.UnloadScene(Current);
            Current = new Scene { handle = nextHandle++, sceneName = name };
            Lifecycle.Build(builders[name]);
            SceneManager.RaiseLoaded(Current);
        }
    }
}
