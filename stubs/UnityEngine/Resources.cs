// Stand-in for Unity's Resources: a registry from path to asset that the host fills.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>A component type gets that component of a registered prefab.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out var asset) || !Object.Alive(asset))
                return null;
            if (asset is T t)
                return t;
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go == null)
                return null;
            if (typeof(T) == typeof(GameObject))
                return go as T;
            return go.GetComponent<T>();
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
