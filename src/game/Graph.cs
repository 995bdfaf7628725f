/*
 * Holds a named graph as a list of vertices, each a point with a property string, and a list of
 * Edge values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class GraphVertice
    {
        public Vector3 point;
        public string property = "";
    }
    public class Graph : MonoBehaviour
    {
        public string graphName = "";
        public List<GraphVertice> points = new List<GraphVertice>();
        public List<Edge> edges = new List<Edge>();
    }
}
