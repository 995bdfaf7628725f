// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D, PolygonCollider2D), ContactFilter2D and the 3D Collider type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>No filter is applied: every other collider counts.</summary>
    public struct ContactFilter2D { }

    /// <summary>
    /// The body is empty, so Unity's Collider members, such as enabled, bounds or isTrigger, don't
    /// exist here.
    /// </summary>
    public class Collider : Component { }

    /// <summary>Shapes are local paths moved by offset and the world transform; z is dropped.</summary>
    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal virtual IEnumerable<Vector2[]> LocalPaths() => Enumerable.Empty<Vector2[]>();

        internal Vector2[][] WorldPaths()
        {
            var t = transform;
            return LocalPaths().Where(p => p.Length > 0)
                .Select(p => p.Select(v => (Vector2)t.TransformPoint(v + m_Offset)).ToArray()).ToArray();
        }

        /// <summary>The world box around the shape, at the object's z with no depth.</summary>
        public Bounds bounds
        {
            get
            {
                var points = WorldPaths().SelectMany(p => p).ToArray();
                if (points.Length == 0)
                    return new Bounds(transform.position, Vector3.zero);
                var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
                var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
                var center = (min + max) * 0.5f;
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), max - min);
            }
        }

        internal bool Contains(Vector2 point) => WorldPaths().Any(p => Inside(p, point));

        /// <summary>False while the collider is off or its object inactive.</summary>
        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Contains(point);

        /// <summary>The other enabled colliders on active objects that touch this one, as many as fit in results.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (!isActiveAndEnabled)
                return 0;
            var mine = WorldPaths();
            int count = 0;
            foreach (var other in FindObjectsOfType<Collider2D>())
            {
                if (count == results.Length)
                    break;
                if (other != this && other.enabled && Overlap(mine, other.WorldPaths()))
                    results[count++] = other;
            }
            return count;
        }

        static bool Overlap(Vector2[][] a, Vector2[][] b)
        {
            foreach (var pa in a)
            {
                foreach (var pb in b)
                {
                    if (Inside(pb, pa[0]) || Inside(pa, pb[0]))
                        return true;
                    for (int i = 0; i < pa.Length; i++)
                    {
                        for (int j = 0; j < pb.Length; j++)
                        {
                            if (Cross(pa[i], pa[(i + 1) % pa.Length], pb[j], pb[(j + 1) % pb.Length]))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>Even-odd rule: a ray to the right crosses the outline an odd number of times.</summary>
        static bool Inside(Vector2[] path, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                if ((path[i].y > p.y) != (path[j].y > p.y)
                    && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Segments ab and cd meet, touching included.</summary>
        static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Side(c, d, a), d2 = Side(c, d, b), d3 = Side(a, b, c), d4 = Side(a, b, d);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                return true;
            return d1 == 0 && OnSegment(c, d, a) || d2 == 0 && OnSegment(c, d, b)
                || d3 == 0 && OnSegment(a, b, c) || d4 == 0 && OnSegment(a, b, d);
        }

        static float Side(Vector2 a, Vector2 b, Vector2 p) => (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p) =>
            Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override IEnumerable<Vector2[]> LocalPaths()
        {
            float x = m_Size.x / 2, y = m_Size.y / 2;
            yield return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    /// <summary>One or more closed paths of local points; the shape is their union.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [Serializable]
        class Path
        {
            public Vector2[] points = new Vector2[0];
        }

        [SerializeField] List<Path> m_Paths = new List<Path>();

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count > value)
                    m_Paths.RemoveAt(m_Paths.Count - 1);
                while (m_Paths.Count < value)
                    m_Paths.Add(new Path());
            }
        }

        /// <summary>A copy of path 0.</summary>
        public Vector2[] points
        {
            get => m_Paths.Count > 0 ? GetPath(0) : new Vector2[0];
            set
            {
                if (m_Paths.Count == 0)
                    pathCount = 1;
                SetPath(0, value);
            }
        }

        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].points.Clone();

        public void SetPath(int index, Vector2[] points) => m_Paths[index].points = (Vector2[])points.Clone();

        internal override IEnumerable<Vector2[]> LocalPaths() => m_Paths.Select(p => p.points);
    }
}
