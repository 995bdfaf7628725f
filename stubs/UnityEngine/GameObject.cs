// Stand-in for Unity's GameObject: components in add order, active self / in hierarchy, tag, scene, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal Scene sceneValue;
        [NonSerialized] Transform transformValue;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws a
        /// UnityException when the tag is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            AttachTransform(rect ? new RectTransform() : new Transform());
            Lifecycle.Register(this);
            if (components != null)
            {
                foreach (var t in components)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform))
                        AddComponent(t);
                }
            }
        }

        internal void AttachTransform(Transform t)
        {
            t.gameObjectValue = this;
            if (transformValue != null)
            {
                t.CopyHierarchyFrom(transformValue);
                components[0] = t;
            }
            else
            {
                components.Insert(0, t);
            }
            transformValue = t;
        }

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        public Scene scene => transform.root.gameObject.sceneValue;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentValue)
                {
                    if (!t.gameObjectValue.activeSelfValue)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Lifecycle.ActivateTree(this);
            else if (was && !now)
                Lifecycle.DeactivateTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                    AttachTransform(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            components.Add(c);
            Serializer.FillDefaults(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c) && Alive(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => c is T && Alive(c)).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (var child in t.children.ToArray())
                Collect(child, found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentValue)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        /// <summary>Active objects only; a name with '/' is matched as a path ending at the object.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            var path = parts.Where(p => p.Length > 0).ToArray();
            foreach (var go in Lifecycle.LiveObjects())
            {
                if (go.activeInHierarchy && Lifecycle.MatchesPath(go.transform, path, rooted))
                    return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag just gives an empty array here, whereas Unity throws a UnityException
        /// for a tag that does not exist.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Lifecycle.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
