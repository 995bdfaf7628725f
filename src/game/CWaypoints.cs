/*
 * Builds the walkable waypoint graph from a Graph component and answers path and danger queries
 * over it. Awake registers Instance, turns each graph vertex into a Point with its own step
 * marker, links neighbours from the graph edges, then snaps ladder-top points to fixed offsets.
 * Path searches start at the destination and leave search_parent links, so GetPath walks from the
 * start back to the destination. Weights and parents live on the shared Point objects, so each
 * search overwrites the previous one, and MarkAllReachablePointFrom reuses weight for plain hop
 * counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
public class CWaypoints : MonoBehaviour
{
    public static CWaypoints Instance { get; private set; }

    public List<Point> points = new List<Point>();

    public GameObject stepPrefab;

    private bool isRoadDangerShown;

    private class PointComparer : IComparer<Point>
    {
        public int Compare(Point x, Point y)
        {
            return x.weight-y.weight;
        }
    }

    private Graph graph;

    void Awake()
    {
        // A second instance logs an error and builds nothing, leaving the first one registered.
        if (Instance != null)
        {
            Debug.LogError("Cwaypoints Instance was already created!");
            return;
        }

        Instance = this;

        graph = GetComponent<Graph>();
        if (!graph)
        {
            Debug.LogError("Cwaypoints missing Graph Component!");
            return;
        }

        InitWaypointsList();
    }



    private void InitWaypointsList( )
    {
		points.Clear ();
        var upLadderPoints = new List<Point>(5);
        for (var i = 0; i < graph.points.Count; i++)
        {
            var stepIcon = Instantiate(stepPrefab, transform);
            // Graph vertices are in the graph's local space and are converted to world space. The
            // index i becomes point_number, matching the edge indices used in CalcNeighbours.
            var point = new Point(graph.transform.TransformPoint(graph.points[i].point), i, graph.points[i].property, stepIcon);

            points.Add(point);

            if (graph.points[i].property.Contains("isLadderUp"))
            {
                upLadderPoints.Add(point);
            }
        }

        CalcNeighbours();

        // For each ladder-up point, the neighbour whose height above it is closest to 1.75 becomes
        // the ladder top and is moved to exactly 1.75 up and 0.314 sideways. Example: up at (2,0)
        // with neighbours (2.5,1.8) and (1,0) gives diffs 0.05 and 1.75, so the first is moved to
        // (2.314,1.75).
        foreach (var p in upLadderPoints)
        {
            // Each ladder-up point needs at least one neighbour or this index throws.
            var objectPoint = p.neighbours[0];
            var diff = Mathf.Abs(objectPoint.position.y - p.position.y - 1.75f);
            for (var i = 1; i < p.neighbours.Count; i++)
            {
                if (Mathf.Abs(p.neighbours[i].position.y - p.position.y - 1.75f) < diff)
                {
                    diff = Mathf.Abs(p.neighbours[i].position.y - p.position.y - 1.75f);
                    objectPoint = p.neighbours[i];
                }
            }

            objectPoint.property = "isLadderDown";

            var signWidth = Mathf.Sign(objectPoint.position.x - p.position.x);
            
            objectPoint.position =  p.position + new Vector3(signWidth * 0.314f, 1.75f);
        }
    }

    /// <summary>
    /// Each edge links both ends, so the graph is undirected.
    /// </summary>
    private void CalcNeighbours()
    {
        for (int i = 0; i < graph.edges.Count; i++)
        {
            int v1 = graph.edges[i].start;
            int v2 = graph.edges[i].end;
            points[v1].neighbours.Add(points[v2]);
            points[v2].neighbours.Add(points[v1]);
        }

    }

    /// <summary>
    /// Inserts a new point between two linked points, replacing their direct link. If a and b are
    /// not linked, it returns a and changes nothing.
    /// </summary>
    public Point SpleetEdges(Point a, Point b, Vector3 newPointPlace)
    {
        var index = a.neighbours.FindIndex(x => x == b);
        if (index < 0) return a;

        a.neighbours.RemoveAt(index);
        b.neighbours.Remove(a);

        var c = AddLeaf(a, newPointPlace);

        c.neighbours.Add(b);
        b.neighbours.Add(c);

        return c;

    }

    public Point AddLeaf(Point a, Vector3 newPointPlace)
    {
        var stepIcon = Instantiate(stepPrefab, transform);
        // Numbering by the current count keeps point_number equal to the list index. The property
        // is empty.
        var p = new Point(newPointPlace, points.Count, "", stepIcon);
        points.Add(p);

        p.neighbours.Add(a);
        a.neighbours.Add(p);

        return p;
    }

    /// <summary>
    /// Runs a weighted search outward from from, keeping the queue sorted by weight. Each step onto
    /// a point costs its Danger times 1000 plus 1, so stepping onto a point with Danger 2 costs
    /// 2001. The search stops the first time to appears among a processed point's neighbours.
    /// </summary>
    private void ReadWay( Point from, Point to )
	{
		if (from == null || to == null)
		{
			return;
		}

		List<Point> Queue = new List <Point>();

		foreach ( Point w in points )
		{
			// Every weight is reset first, because weights from earlier searches stay on the
			// shared points.
			w.weight = int.MaxValue;
		}
		
		from.weight = 0;
		Queue.Add (from);
		
		while (Queue.Count > 0)
		{
			Point current = Queue[0];
			Queue.RemoveAt(0);

			foreach (Point next in current.neighbours)
			{
				var stepWeight = next.Danger * 1000 + 1;
				if (next.weight > ( current.weight + stepWeight))
				{
					next.weight = current.weight + stepWeight;
					next.search_parent = current;
					AddToList(Queue, next);
				}

				if (next == to)
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Keeps the queue sorted by weight. The old entry is removed before the search, so the search
	/// runs on a sorted list.
	/// </summary>
	void AddToList(List <Point> l, Point item)
	{
		l.Remove (item);
		var idx = l.BinarySearch(item, new PointComparer());
		if (idx < 0)
		{
			// A negative result is the bitwise complement of the insertion index, so ~idx keeps
			// the list sorted.
			l.Insert(~idx, item);
		}
		else
		{
			l.Insert(idx, item);
		}
	}

    /// <summary>
    /// Starts at the point nearest the given position. If that position already lies on the segment
    /// to the second road point, the first point is dropped so the walker does not step back.
    /// </summary>
    public List<Point> GetPath(Vector3 StartOffset, Point to)
    {
        var from = GetNearPoint(StartOffset);

        var road = GetPath(from, to);

        if (road.Count < 2) return road;

        var dir = (Vector2) (road[0].position - road[1].position);
        var dirSign = Mathf.Sign(dir.x);

        var p_0_A = (Vector2) (StartOffset - road[1].position);

        // A near-zero cross product means the position lies on the line. The sign test keeps it
        // between the two points: road[0] (0,0), road[1] (2,0) and a start at (1,0) give dir
        // (-2,0) and p_0_A (-1,0), so 1 lies in [0,2] and road[0] is removed.
        if (Mathf.Abs(p_0_A.x * dir.y - p_0_A.y * dir.x) < 1e-5 &&
            (p_0_A.x*dirSign) >= 0 && 
            (p_0_A.x*dirSign) <= Mathf.Abs(dir.x)
        )
        {
            road.RemoveAt(0);
        }

        return road;
    }

    public List <Point> GetPath( Point from, Point to )
	{
		var results = new List <Point> ();
		// The search runs from the destination, so search_parent leads from from toward to.
		ReadWay(to, from);
		for (Point p = from; p != to; p = p.search_parent )
		{
			// A null parent means no route was found, and a chain longer than the point count
			// means the links loop; both give an empty path.
			if (p == null || results.Count > points.Count)
			{
				return new List<Point>();
			}

			results.Add ( p );
		}
		
		results.Add ( to );
		return results;
	}

    /// <summary>
    /// Only interior points count, so a danger at either end is ignored. The result is -1 when the
    /// road is clear.
    /// </summary>
    public int GetRoadDangerousPointIndex(List<Point> road)
    {
        return road.FindIndex(
            point => point.IsDangerous && 
            point != road[0] &&
            point != road[road.Count - 1]);
    }

    /// <summary>
    /// Returns null for a clear road. Otherwise it returns the first dangerous interior point and
    /// can also animate the way toward it.
    /// </summary>
    public Point GetRoadDangerousPoint(Point from, Point to, bool isShow = false)
    {
        var road = GetPath(from, to);
        var pointIndex = GetRoadDangerousPointIndex(road);
        if (pointIndex < 0) return null;

        if (isShow)
        {
            StartCoroutine(ShowRoadDanger(road));
        }

        return road[pointIndex];    
    }

    /// <summary>
    /// The flag stops a second animation from starting while one runs. Markers appear from the
    /// second point up to the first dangerous one at 0.05 s each, then a one-second hold passes
    /// before another animation can start.
    /// </summary>
    IEnumerator ShowRoadDanger( List<Point> road )
    {
        if (isRoadDangerShown) yield break;
        isRoadDangerShown = true;
        for (var i = 1; i < road.Count-1; i++)
        {
            if (road[i].IsDangerous) break;
            road[i].ShowStep(road[i+1].position, i);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(1f);

        isRoadDangerShown = false;
    }

    /// <summary>
    /// Distance ignores z, and the earliest point wins a tie. The result is null when there are no
    /// points.
    /// </summary>
    public Point GetNearPoint(Vector3 vec)
    {
        if (points.Count == 0) return null;
        Point res = null;
        var minSqrDistance = float.MaxValue;
        for (var i = 0; i < points.Count; i++)
        {
            var d = ((Vector2) (points[i].position - vec)).SqrMagnitude();
            if (minSqrDistance <= d) continue;
            res = points[i];
            minSqrDistance = d;
        }

        return res;
    }

	internal bool IsLeaf(int place_pos) {
		if (place_pos < 0 || place_pos >= points.Count) return false;
		return points[place_pos].neighbours.Count <= 1;
	}

    /// <summary>
    /// Breadth-first hop counts from startPoint. Dangerous points receive a weight but are not
    /// expanded, and points never reached end at -1. The start's direct neighbours get 1 even when
    /// dangerous.
    /// </summary>
    public void MarkAllReachablePointFrom(Point startPoint)
    {
        var pointsWithUnknownDistance = new List<Point>(points.Count);

        points.ForEach(point => { point.weight = int.MaxValue;});

        startPoint.weight = 0;

        foreach (var neighbour in startPoint.neighbours)
        {
            neighbour.weight = 1;
            pointsWithUnknownDistance.Add(neighbour);
        }
        
        while (pointsWithUnknownDistance.Count > 0)
        {
            var current = pointsWithUnknownDistance[0];
            pointsWithUnknownDistance.RemoveAt(0);
            if (current.IsDangerous)
                continue;
            foreach (var neighbour in current.neighbours)
            {
                if (neighbour.weight > current.weight + 1)
                {
                    neighbour.weight = current.weight + 1;
                    pointsWithUnknownDistance.Add(neighbour);
                }
            }
        }

        points.ForEach(point => { point.weight = point.weight == int.MaxValue ? -1 : point.weight; });
    }

    public Point GetRandomFreePoint()
    {
        // Works on a copy so removing candidates leaves the graph's own list intact. The result is
        // null when every point is dangerous.
        var points = new List<Point>(this.points);

        while (points.Count > 0)
        {
            var pointIdx = Random.Range(0, points.Count);
            var point = points[pointIdx];
            if (!point.IsDangerous) return point;
            points.Remove(point);
        }

        return null;
    }
}
}
