// Stand-in for Unity's Renderer, SpriteRenderer and SpriteMask: inert holders of what is set.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] Material instance;
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        /// <summary>The first read makes this renderer its own copy of the shared material, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && m_Material != instance)
                    m_Material = instance = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                return m_Material;
            }
            set => m_Material = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => block.CopyTo(properties);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
    }

    public sealed class SpriteRenderer : Renderer
    {
        static readonly Material spritesDefault = new Material("Sprites-Default");

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] bool m_FlipX;

        SpriteRenderer() => sharedMaterial = spritesDefault;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }
    }

    public sealed class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_MaskAlphaCutoff = 0.2f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float alphaCutoff
        {
            get => m_MaskAlphaCutoff;
            set => m_MaskAlphaCutoff = value;
        }
    }
}
