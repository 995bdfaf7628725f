// Stand-in for Unity's Mesh, MeshFilter and TextMesh: inert holders of what is set.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }

        /// <summary>
        /// Empty here, as is RecalculateNormals; Unity recomputes the bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }

        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text;

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }
}
