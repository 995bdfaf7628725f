/*
 * At start, builds a cone mesh and assigns it as the MeshFilter's shared mesh. The cone has an
 * apex at height above a ring of n points at the given radius. A second ring at twice the radius,
 * slightly below the first, is joined to it as a skirt.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
public class Corn : MonoBehaviour
{
	public int     subdivisions=10;
	public float   radius=1;
	public float   height=2;
	
	// Use this for initialization
	void Start()
	{
		GetComponent<MeshFilter>().sharedMesh=Create(subdivisions,radius,height);
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	
	Mesh Create(int n, float radius, float height)
	{
		Mesh            M= new Mesh();
		
		// Vertex 0 is the apex, vertices 1..n form the inner ring and n+1..2n the outer ring. Each
		// ring step adds three triangles, which is nine indices.
		Vector3[]       vertices = new Vector3[n * 2 + 1];
		Vector2[]       uv=new Vector2[vertices.Length];
		int[]           indices = new int[n * 9];
		
		vertices[0] = new Vector3(0, height, 0);
		uv[0]=new Vector2(0.5f,0.5f);
		for (int i = 1; i <= n; i++)
		{
			float         a = ((float)i / (float)n) * (Mathf.PI * 2.0f);
			float         cos=Mathf.Cos(a);
			float         sin=Mathf.Sin(a);
			
			vertices[i] = (new Vector3(cos,0,sin)) * radius;
			// Inner-ring UVs lie on a circle of radius 0.35 around the texture centre; outer-ring
			// UVs map cos and sin from [-1,1] to [0,1].
			uv[i]=new Vector2(cos,sin)* 0.35f + Vector2.one * 0.5f;
			
			vertices[i + n]= (new Vector3(cos, -height * 0.1f, sin) * radius * 2.0f);
			uv[i+n]=new Vector2(cos+1,sin+1)*0.5f;
		}
		
		// center holds the previous ring index and starts at n. Vertex n is at angle 2π, the same
		// position as angle 0, so the first step closes the ring.
		for (int i = 0, center=n; i < n; i++)
		{
			int idx=i*9;
			indices [idx] = center;
			indices [idx + 1] = i + 1;
			indices [idx + 2] = 0;
			
			
			indices[idx + 3] = i + 1;
			indices[idx + 4] = center;
			indices[idx + 5] = center+n;
			
			indices[idx + 6] = i+1+n;
			indices[idx + 7] = i+1;
			indices[idx + 8] = center+n;
			
			center=i+1;
		}
		
		
		M.vertices = vertices;
		M.uv=uv;
		M.triangles = indices;
		
		M.RecalculateBounds();
		M.RecalculateNormals();
		
		return M;
		
		
	}
}
