// Stand-in for Unity's textures: blank placeholders with a size and no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;

        public int width => m_Width;
        public int height => m_Height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }
}
