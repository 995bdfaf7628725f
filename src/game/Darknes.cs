/*
 * Rebuilds the sprite's mesh from the outline of the polygon collider, so that only the area
 * inside the outline is drawn. The outline is put into a fixed winding, mapped into sprite pixel
 * space, triangulated by ear clipping, and applied with OverrideGeometry. The first instance in
 * the static field keeps scrolling the texture offset each frame. Later instances reuse its
 * material and remove their own component, so that only one component drives the scroll.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
public class Darknes : MonoBehaviour
{
    #region Variable Declarations
    
    public SpriteRenderer spriteRenderer;
    public PolygonCollider2D polygonCollider;
    static Darknes first;
    Vector2 CurentOffset = Vector2.zero;
    #endregion

    void Start () {
        spriteRenderer.enabled = true;
        Vector2[] pointsPC = polygonCollider.points;
        Vector2 Size = spriteRenderer.sprite.rect.size;
        float area = 0;
        // Sums the turn cross products at every vertex, wrapping through p and q from the end of
        // the array, and uses the sign as the winding. A positive sum reverses the array so that
        // IsConvex's positive test marks convex corners.
        for (int p = pointsPC.Length - 2, q = pointsPC.Length - 1, r = 0; r < pointsPC.Length; p = q, q = r++)
        {
            Vector2 v1 = pointsPC[p]-pointsPC[q];
            Vector2 v2 = pointsPC[r]-pointsPC[q];
            area += v1.x*v2.y-v1.y*v2.x;
        }
        if (area > 0)
        {
            for (int a = 0; a < pointsPC.Length/2; a++)
            {
                Vector2 t = pointsPC[a];
                pointsPC[a] = pointsPC[pointsPC.Length-1-a];
                pointsPC[pointsPC.Length-1-a] = t;
            }
        }
        for (int a = 0; a < pointsPC.Length; a++)
        {
            // Maps collider coordinates into sprite pixels and clamps them to the rect. For
            // example, x = -2.56 maps to 0, x = 0 to Size.x / 2, and x = 2.56 to Size.x.
            pointsPC[a] = new Vector2((pointsPC[a].x/5.12f+0.5f)*Size.x, (pointsPC[a].y/2.88f+0.5f)*Size.y);
            if (pointsPC[a].x<0) pointsPC[a].x = 0;
            if (pointsPC[a].y<0) pointsPC[a].y = 0;
            if (pointsPC[a].x>Size.x) pointsPC[a].x = Size.x;
            if (pointsPC[a].y>Size.y) pointsPC[a].y = Size.y;
        }

        // An n-vertex polygon yields n - 2 triangles of three indices each.
        ushort[] index = new ushort[(polygonCollider.points.Length-2)*3];
        int indexCount = 0;
        LinkedList<Vector3> ll = new LinkedList<Vector3>();
        for(int i = 0; i < pointsPC.Length; i++)
            ll.AddLast(new Vector3(pointsPC[i].x, pointsPC[i].y, i));

        LinkedListNode<Vector3> curr = ll.First;
        // Ear clipping: a convex corner with no other vertex inside its triangle is emitted and
        // removed, and the walk continues cyclically until three vertices remain.
        while(ll.Count > 3) {
            if(IsConvex(ll,curr)) {
                bool isEar = true;
                for(LinkedListNode<Vector3> walk = ll.First; walk != null; walk = walk.Next)
                    if(walk != CyclePrevious(ll,curr) && walk != curr &&
                       walk != CycleNext(ll,curr) &&
                       IsPointInTriangle(walk.Value, CyclePrevious(ll,curr).Value, curr.Value, CycleNext(ll,curr).Value))
                        isEar = false;
                if (isEar) { // Add a triangle to our index pool and remove this point from the list
                    index[indexCount] = (ushort)CyclePrevious(ll,curr).Value.z;
                    indexCount++;
                    index[indexCount] = (ushort)curr.Value.z;
                    indexCount++;
                    index[indexCount] = (ushort)CycleNext(ll,curr).Value.z;
                    indexCount++;
                    ll.Remove(curr);
                }
            }
            curr = CycleNext(ll,curr);
        }
        //...and add the final triangle
        foreach(Vector3 v3 in ll) {
            index[indexCount] = (ushort)v3.z;
            indexCount++;
        }
        Sprite sp = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f, 0.5f));
        sp.OverrideGeometry(pointsPC, index);
        spriteRenderer.sprite = sp;

        if(first != null && first != this) {
            spriteRenderer.material = first.spriteRenderer.material;
            // Only this component is destroyed, not the GameObject, so the new sprite stays
            // visible.
            Destroy(this);
        } else {
            spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
            first = this;
        }
    }
    /// <summary>
    /// Both helpers wrap around the ends so the list acts as a ring.
    /// </summary>
    LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> l, LinkedListNode<Vector3> p) {
        return p.Next!=null ? p.Next : l.First;
    }
    LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> l, LinkedListNode<Vector3> p) {
        return p.Previous!=null ? p.Previous : l.Last;
    }
    bool IsConvex(LinkedList<Vector3> l, LinkedListNode<Vector3> p ) {
        Vector2 v1 = p.Value - CyclePrevious(l,p).Value;
        Vector2 v2 = CycleNext(l,p).Value - p.Value;
        return (v1.x*v2.y - v1.y*v2.x > 0);
    }
    bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3) { 
        Vector3 v2 = t2-t1, v3 = t3-t1, v1 = p-t1;
        // Barycentric test: w2 weights t3 and w1 weights t2, and the point is inside when both are
        // non-negative and their sum is at most 1.
        float w2 = (v1.x*v2.y-v2.x*v1.y) / (v3.x*v2.y-v2.x*v3.y);
        if(w2 >= 0 && w2 <= 1) {                 
            float w1 = (v1.x*v3.y-v3.x*v1.y) / (v2.x*v3.y-v3.x*v2.y); // from w3 = 1-w1-w2
            if(w1 >= 0 && w2+w1 <= 1)
                return true;
        }
        return false;
    }
    void Update () {
        // Scrolls continuously. For example, after 10 s the offset is (0.1, 0.22).
        CurentOffset += new Vector2(0.01f, 0.022f)*Time.deltaTime;
        spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
    }
}
}
