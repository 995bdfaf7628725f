// Stand-in for Unity's textures: blank placeholders with a size and no pixels; LoadImage reads the size from PNG and JPEG headers.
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

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>Takes the width and height of PNG or JPEG data; other data is refused and the size is kept.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ReadSize(data, out int w, out int h))
                return false;
            m_Width = w;
            m_Height = h;
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>There are no pixels to encode.</summary>
        public byte[] EncodeToPNG() => new byte[0];

        static bool ReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            // PNG: the signature, then the IHDR chunk with a big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                width = BigEndian(d, 16, 4);
                height = BigEndian(d, 20, 4);
                return width > 0 && height > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            // JPEG: walk the marker segments up to the first start-of-frame, which holds the height, then the width.
            int i = 2;
            while (i + 3 < d.Length && d[i] == 0xFF)
            {
                int marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || marker >= 0xD0 && marker <= 0xD8)
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                    return false;
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    if (i + 8 >= d.Length)
                        return false;
                    height = BigEndian(d, i + 5, 2);
                    width = BigEndian(d, i + 7, 2);
                    return width > 0 && height > 0;
                }
                i += 2 + BigEndian(d, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] d, int start, int count)
        {
            int value = 0;
            for (int i = start; i < start + count; i++)
                value = value << 8 | d[i];
            return value;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        DXT1 = 10
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }
}
