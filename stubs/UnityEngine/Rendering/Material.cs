// Stand-in for Unity's Material, MaterialPropertyBlock and Shader: they store what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        internal Material(string name) => this.name = name;

        /// <summary>
        /// Copies only the name and texture offsets, the only state this stub keeps; Unity's copy
        /// also takes the source's shader and its other properties.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.offsets)
                offsets[pair.Key] = pair.Value;
        }

        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;

        internal void CopyTo(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            foreach (var pair in values)
                dest.values[pair.Key] = pair.Value;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same name gives the same id for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
                ids[name] = id = ids.Count + 1;
            return id;
        }
    }
}
