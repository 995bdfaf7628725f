// Stand-in for Unity's scene management: a registry from scene name to a builder the host supplies.
using System;
using StandIn;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined here; Unity's enum also has Additive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;

        public string name => sceneName;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Scenes.Current;

        public static void LoadScene(string sceneName) => Scenes.Queue(new AsyncOperation(sceneName, true));

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName, false);
            Scenes.Queue(op);
            return op;
        }

        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void Reset() => sceneLoaded = null;
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal readonly bool immediate;
        internal float loaded;

        internal AsyncOperation(string sceneName, bool immediate)
        {
            this.sceneName = sceneName;
            this.immediate = immediate;
        }

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }

        /// <summary>Stops at 0.9 while activation is held back, as Unity's does.</summary>
        public float progress => isDone ? 1f : Mathf.Min(loaded, 0.9f);
    }
}
