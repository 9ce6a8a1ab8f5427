/*
 * Builds a water strip mesh of verticesX columns spread across width, with four vertices per
 * column running front to back. The front edge is pushed back by a product of two sines.
 * UpdateMesh creates a new mesh on each call and assigns it to the MeshFilter.
 */
using UnityEngine;

public class WaterMesh : MonoBehaviour {

	public float	width = 1f;
	public float	depth = 1f;
	public int		verticesX = 2;
	public int		tilingX = 1;
	
	public float	sine1 = 1f;
	public float	sine2 = 1f;
	public float	sineDepth = 1f;
	
	// Use this for initialization
	void Start () {
		UpdateMesh();	
	}
	
	public void UpdateMesh()
	{
		Mesh mesh = new Mesh();
		mesh.name = "WaterMesh";
		// Four rows per column: a low and a high front-edge vertex, the middle and the back edge.
		int length = verticesX * 4;
		Vector3[] vertices = new Vector3[length];
		Vector2[] uvs = new Vector2[length];
		Vector2[] uvs2 = new Vector2[length];
		
		for (int i = 0; i < length; i += 4)
		{
			// Example: verticesX 3 gives length 12, so i = 0, 4, 8 map to 0, 0.5 and 1, then to
			// -width/2, 0 and width/2.
			float x = (float)i / (float)(length - 4);
			x = -width * 0.5f + width * x;
			// The product of the two sines lies in -1..1, so nX runs from 0 to sineDepth.
			float nX = (Mathf.Sin(x*sine1) * Mathf.Sin(x*sine2) * 0.5f + 0.5f) * sineDepth;
			// The two front vertices differ only by ±0.001 in height, forming a thin lip at the
			// wavy edge.
			vertices[i] = new Vector3(x, -0.001f, -depth * 0.5f + nX);
			vertices[i+1] = new Vector3(x, 0.001f, -depth * 0.5f + nX);
			vertices[i+2] = new Vector3(x, 0f, 0f);
			vertices[i+3] = new Vector3(x, 0f, depth * 0.5f);
			
			// u runs from 0 to tilingX across the width, so the texture repeats tilingX times.
			x = (vertices[i].x + width * 0.5f) / width * tilingX;
			// Subtracting nX keeps v fixed for the front rows even as the wave moves them back;
			// every v is kept inside 0.01..0.99.
			uvs[i] = new Vector2(x, Mathf.Clamp((vertices[i].z + depth * 0.5f-nX) / depth, 0.01f, 0.99f));
			uvs[i+1] = new Vector2(x, Mathf.Clamp((vertices[i+1].z + depth * 0.5f-nX) / depth, 0.01f, 0.99f));
			uvs[i+2] = new Vector2(x, Mathf.Clamp((vertices[i+2].z + depth * 0.5f) / depth, 0.01f, 0.99f));
			uvs[i+3] = new Vector2(x, Mathf.Clamp((vertices[i+3].z + depth * 0.5f) / depth, 0.01f, 0.99f));	
			
			// The second UV set holds a fixed marker per row, the same for every column.
			uvs2[i] = new Vector2(-1, -1);
			uvs2[i+1] = new Vector2(1, 1);
			uvs2[i+2] = new Vector2(0, 0.5f);
			uvs2[i+3] = new Vector2(0, 0f);	
	
		}
		
		// Each pair of neighbouring columns needs six triangles (18 indices), joining rows 0 and
		// 2, 1 and 2, and 2 and 3.
		int[] triangles = new int[(verticesX-1) * 18];
		
		int count = 0;
		int idx = 0;
		while (count < triangles.Length)
		{
			triangles[count] = idx;
			triangles[count+1] = idx+2;
			triangles[count+2] = idx+6;
            triangles[count + 3] = idx;
			triangles[count+4] = idx+6;
			triangles[count+5] = idx+4;
			triangles[count+6] = idx+1;
			triangles[count+7] = idx+2;
			triangles[count+8] = idx+6;
			triangles[count+9] = idx+1;
			triangles[count+10] = idx+6;
			triangles[count+11] = idx+5;
			triangles[count+12] = idx+2;
			triangles[count+13] = idx+3;
			triangles[count+14] = idx+7;
			triangles[count+15] = idx+2;
			triangles[count+16] = idx+7;
			triangles[count+17] = idx+6;
			
			count += 18;
			
			idx += 4;
		}
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		
		// A new mesh replaces the shared one on each call.
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.DrawWireCube(transform.position, new Vector3(width, 0.1f, depth));
	}
}
