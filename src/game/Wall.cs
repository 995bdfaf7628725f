/*
 * Turns the wall's polygon collider into the sprite's own mesh, so the sprite and any SpriteMask
 * cover only the polygon's area. Start first makes the winding counterclockwise. It then maps each
 * collider point into a 1920×1080 pixel frame and clamps it there. Next it moves the object to the
 * world origin and inverts its scale, ear-clips the polygon into triangles, and builds a new
 * sprite with that geometry. The cycle helpers treat the linked list as a ring.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class Wall : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public PolygonCollider2D polygonCollider;

        void Start()
        {

            spriteRenderer.enabled = true;

            Vector2[] polygonPoints = polygonCollider.points;

            #region Polygon Orientation

            // Sums the cross product at each corner. Clockwise order gives a positive sum and is
            // reversed, leaving the polygon counterclockwise, which IsConvex relies on. For
            // example, the square (0,0),(1,0),(1,1),(0,1) gives -1 per corner and is kept.
            // Multiplying by the x·y world scale flips the sign for a mirrored object.
            float detectOrientation = 0;
            // The first corner examined is the last point, with its neighbours wrapping around.
            int p1 = polygonPoints.Length - 2;
            int p2 = polygonPoints.Length - 1;
            for (int p3 = 0; p3 < polygonPoints.Length; p3++)
            {
                Vector2 v1 = polygonPoints[p1] - polygonPoints[p2];
                Vector2 v2 = polygonPoints[p3] - polygonPoints[p2];
                detectOrientation += v1.x * v2.y - v1.y * v2.x;
                p1 = p2;
                p2 = p3;
            }
            detectOrientation *= transform.lossyScale.x * transform.lossyScale.y;

            if (detectOrientation > 0)
            {
                for (int revertation = 0; revertation < polygonPoints.Length / 2; revertation++)
                {
                    Vector2 tempPoint = polygonPoints[revertation];
                    polygonPoints[revertation] = polygonPoints[polygonPoints.Length - 1 - revertation];
                    polygonPoints[polygonPoints.Length - 1 - revertation] = tempPoint;
                }
            }
            #endregion
            float spritePixelSize = spriteRenderer.sprite.pixelsPerUnit;
            // The pixel frame used for the geometry. The world origin maps to its center.
            Vector2 spriteSize = new Vector2(1920, 1080);

            for (int shifter = 0; shifter < polygonPoints.Length; shifter++)
            {
                polygonPoints[shifter] += polygonCollider.offset;
                // World point times pixels per unit, plus half the frame. At 100 px per unit,
                // world (1, -2) becomes (1060, 340).
                polygonPoints[shifter] = (Vector2)transform.TransformPoint(polygonPoints[shifter]) * spritePixelSize + 0.5f * spriteSize;
                // Clamped into the frame, since Sprite.OverrideGeometry rejects vertices outside
                // the sprite's rect.
                if (polygonPoints[shifter].x < 0) polygonPoints[shifter].x = 0;
                if (polygonPoints[shifter].y < 0) polygonPoints[shifter].y = 0;
                if (polygonPoints[shifter].x > spriteSize.x) polygonPoints[shifter].x = spriteSize.x;
                if (polygonPoints[shifter].y > spriteSize.y) polygonPoints[shifter].y = spriteSize.y;
            }

            // The collider offset takes on the old position, and the object moves to the world
            // origin while keeping z. Local scale becomes the inverse of the current world scale,
            // so world scale 2 gives local 0.5.
            polygonCollider.offset += (Vector2)transform.position;
            transform.position = new Vector3(0, 0, transform.position.z);
            transform.localScale = new Vector3(1 / transform.lossyScale.x, 1 / transform.lossyScale.y, 1 / transform.lossyScale.z);

            #region Triangulation

            // A simple polygon of n points splits into n − 2 triangles of three indices each, so a
            // pentagon needs 9 entries.
            ushort[] triangles = new ushort[(polygonCollider.points.Length - 2) * 3];
            ushort index = 0;

            LinkedList<Vector3> pointsList = new LinkedList<Vector3>();
            for (int pointsCounter = 0; pointsCounter < polygonPoints.Length; pointsCounter++)
            {
                // Each point's original index is stored in z, so triangles still refer to the
                // vertex array after nodes are removed.
                pointsList.AddLast(new Vector3(polygonPoints[pointsCounter].x, polygonPoints[pointsCounter].y, pointsCounter));
            }

            LinkedListNode<Vector3> currentNode = pointsList.First;

            // Ear clipping walks the ring and cuts off a convex corner whose triangle contains no
            // other remaining point, until three points are left.
            while (pointsList.Count > 3)
            {
                if (IsConvex(pointsList, currentNode))
                {
                    bool isEar = true;


                    // Every other remaining point is tested against the candidate triangle. A
                    // point on its edge also blocks the cut, because the test includes the
                    // boundary.
                    for (LinkedListNode<Vector3> checkedNode = pointsList.First; checkedNode != null; checkedNode = checkedNode.Next)
                    {
                        LinkedListNode<Vector3> lastPoint = CyclePrevious(pointsList, currentNode);
                        LinkedListNode<Vector3> nextPoint = CycleNext(pointsList, currentNode);

                        if (checkedNode != lastPoint && checkedNode != currentNode && checkedNode != nextPoint && IsPointInTriangle(checkedNode.Value, lastPoint.Value, currentNode.Value, nextPoint.Value))
                            isEar = false;
                    }

                    if (isEar)
                    {
                        triangles[index] = (ushort)CyclePrevious(pointsList, currentNode).Value.z;
                        index++;
                        triangles[index] = (ushort)currentNode.Value.z;
                        index++;
                        triangles[index] = (ushort)CycleNext(pointsList, currentNode).Value.z;
                        index++;
                        pointsList.Remove(currentNode);
                    }
                }

                // After a removal this still passes the removed node, whose Next is null, so the
                // walk restarts at the list's first node.
                currentNode = CycleNext(pointsList, currentNode);
            }

            // The last three points form the final triangle, in list order.
            foreach (var el in pointsList)
            {
                triangles[index] = (ushort)el.z;
                index++;
            }

            #endregion

            // The new sprite uses the same texture region with its pivot at the center, which
            // matches the half-frame shift above.
            Sprite sprite = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f, 0.5f));
            sprite.OverrideGeometry(polygonPoints, triangles);
            spriteRenderer.sprite = sprite;

            // A SpriteMask on the same object gets the shaped sprite too, so it masks by the
            // polygon.
            SpriteMask spriteMask = GetComponent<SpriteMask>();
            if (spriteMask)
            {
                spriteMask.sprite = sprite;
            }
        }

        #region Node LinkedList Cycles
        /// <summary>
        /// Past the last node this wraps to the first. A node already removed from the list also
        /// lands on the first.
        /// </summary>
        LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> list, LinkedListNode<Vector3> point)
        {
            if (point.Next == null)
                return list.First;
            else
                return point.Next;
        }

        LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> list, LinkedListNode<Vector3> point)
        {
            // Before the first node this wraps to the last.
            if (point.Previous == null)
                return list.Last;
            else
                return point.Previous;
        }
        #endregion

        #region Math Methods
        /// <summary>
        /// Cross product of the incoming and outgoing edges. A positive value is a left turn, which
        /// is convex for counterclockwise order. For example, (0,0)→(1,0)→(1,1) gives (1,0)×(0,1) =
        /// 1, so the corner is convex.
        /// </summary>
        bool IsConvex(LinkedList<Vector3> list, LinkedListNode<Vector3> point)
        {
            Vector2 vector1 = point.Value - CyclePrevious(list, point).Value;
            Vector2 vector2 = CycleNext(list, point).Value - point.Value;

            return (vector1.x * vector2.y - vector1.y * vector2.x) > 0;
        }
        /// <summary>
        /// Solves point − P1 = r·(P2−P1) + t·(P3−P1) using cross-product ratios, ignoring z, which
        /// holds the index. The point is inside, boundary included, when t ≥ 0, r ≥ 0 and r + t ≤
        /// 1.
        /// </summary>
        bool IsPointInTriangle(Vector3 point, Vector3 triangleP1, Vector3 triangleP2, Vector3 triangleP3)
        {
            Vector3 vector1 = triangleP2 - triangleP1;
            Vector3 vector2 = triangleP3 - triangleP1;
            Vector3 vectorToPoint = point - triangleP1;
            float denominator = (vector2.x * vector1.y - vector1.x * vector2.y);
            float triangle_t = (vectorToPoint.x * vector1.y - vector1.x * vectorToPoint.y) / denominator;

            if (triangle_t >= 0 && triangle_t <= 1)
            {
                float triangle_r = (vectorToPoint.x * vector2.y - vector2.x * vectorToPoint.y) / (vector1.x * vector2.y - vector2.x * vector1.y);
                if (triangle_r >= 0 && triangle_t + triangle_r <= 1)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
