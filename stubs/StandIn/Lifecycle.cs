// Stand-in for the Unity player's object lifecycle: Awake/OnEnable/Start/OnDisable/OnDestroy, deferred destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Lifecycle
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static List<GameObject> built;
        internal static int buildDepth;

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (Object.Alive(go) && go.transform.parentValue == null)
                    DestroyNow(go);
            }
            objects.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            built = null;
            buildDepth = 0;
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !InAsset(g)).ToArray();

        static bool InAsset(GameObject go) => go.transform.root.gameObject.isAsset;

        internal static void Register(GameObject go)
        {
            go.sceneValue = Scenes.Current;
            objects.Add(go);
            built?.Add(go);
        }

        static bool Deferred(GameObject go) => buildDepth > 0 || InAsset(go);

        /// <summary>Runs a builder with activation held back, then wakes what it made, as a scene load does.</summary>
        internal static void Build(Action builder)
        {
            var outer = built;
            if (buildDepth == 0)
                built = new List<GameObject>();
            buildDepth++;
            try
            {
                builder();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth > 0)
                return;
            var made = built;
            built = outer;
            foreach (var go in made)
            {
                if (Object.Alive(go) && !InAsset(go))
                {
                    foreach (var c in go.components)
                        Serializer.FillDefaults(c);
                }
            }
            foreach (var go in made)
            {
                if (Object.Alive(go) && !InAsset(go) && go.activeInHierarchy)
                    ActivateObject(go);
            }
        }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
        }

        internal static void MarkDontDestroy(GameObject root) => root.sceneValue = Scenes.DontDestroy;

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !Deferred(c.gameObject) && c.gameObject.activeInHierarchy)
                Wake(mb);
        }

        internal static void ParentChanged(GameObject go)
        {
            // In this stub a DontDestroyOnLoad object that is given a parent moves to the current
            // scene. In Unity, an object given a parent belongs to its parent's scene, so a child
            // of another DontDestroyOnLoad root would stay there.
            if (go.transform.parentValue != null && go.sceneValue == Scenes.DontDestroy)
                go.sceneValue = Scenes.Current;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (Object.Alive(mb) && mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Messages.Send(mb, "OnEnable");
                QueueStart(mb);
            }
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                pendingStart.Add(mb);
            }
        }

        static void ActivateObject(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.Alive(mb) && go.activeInHierarchy)
                    Wake(mb);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (Deferred(go) || !go.activeInHierarchy)
                return;
            ActivateObject(go);
            foreach (var child in go.transform.children.ToArray())
            {
                if (Object.Alive(child))
                    ActivateTree(child.gameObject);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            if (Deferred(go))
                return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.Alive(mb))
                {
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    Scheduler.StopAll(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (Object.Alive(child) && child.gameObject.activeSelf)
                    DeactivateTree(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || Deferred(b.gameObject) || !b.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.enableSent)
            {
                mb.enableSent = true;
                Messages.Send(mb, "OnEnable");
                QueueStart(mb);
            }
            else if (!mb.enabled && mb.enableSent)
            {
                mb.enableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (Object.Alive(mb) && !mb.started && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start");
                    }
                }
            }
        }

        /// <summary>Update-like message to every started, enabled behaviour on an active object.</summary>
        internal static void Broadcast(string message)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || InAsset(go) || !go.activeInHierarchy)
                    continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy)
                        Messages.Send(mb, message);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due)
            {
                if (Object.Alive(d.obj))
                    DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && !Deferred(go))
                        DeactivateTree(go);
                    SendDestroy(go);
                    go.transform.parentValue?.children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                case Component c:
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (mb.enableSent)
                        {
                            mb.enableSent = false;
                            Messages.Send(mb, "OnDisable");
                        }
                        Scheduler.StopAll(mb);
                        if (mb.awoken)
                            Messages.Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    // Any other object, such as a ScriptableObject, is only marked destroyed in
                    // this stub. Unity also sends OnDisable and OnDestroy to a ScriptableObject
                    // when it is destroyed.
                    obj.destroyed = true;
                    break;
            }
        }

        static void SendDestroy(GameObject go)
        {
            if (go.destroyed)
                return;
            go.destroyed = true;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Scheduler.StopAll(mb);
                    if (mb.awoken)
                        Messages.Send(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            foreach (var child in go.transform.children.ToArray())
                SendDestroy(child.gameObject);
            objects.Remove(go);
        }

        /// <summary>Destroys every object of a scene, as a scene change does.</summary>
        internal static void UnloadScene(Scene scene)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentValue == null && go.sceneValue == scene)
                    DestroyNow(go);
            }
        }

        internal static bool MatchesPath(Transform t, string[] path, bool rooted)
        {
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != path[i])
                    return false;
                t = t.parentValue;
            }
            return !rooted || t == null;
        }
    }

    /// <summary>Finds message methods by name at any access level, the most derived declaration first.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m))
                return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                if (m != null)
                    break;
            }
            cache[(type, name)] = m;
            return m;
        }

        internal static void Send(Object target, string name, params object[] args)
        {
            var m = args.Length == 0 ? Find(target.GetType(), name) : FindWithArgs(target.GetType(), name, args.Length);
            if (m == null)
                return;
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException ?? e);
                return;
            }
            // In this stub, a message whose method returns an IEnumerator is started as a
            // coroutine whatever the message is, Awake and Update included. Unity runs only Start
            // and some event messages as coroutines, and Awake cannot act as one.
            if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                Scheduler.Start(mb, routine);
        }

        /// <summary>The message to every MonoBehaviour of the object, as Unity sends OnMouse* and OnApplicationFocus.</summary>
        internal static void SendTo(GameObject go, string name, params object[] args)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.Alive(mb))
                    Send(mb, name, args);
            }
        }

        static MethodInfo FindWithArgs(Type type, string name, int count)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
                if (m != null)
                    return m;
            }
            return null;
        }
    }
}
