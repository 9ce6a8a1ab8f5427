/*
 * Builds a closed elliptic cylinder mesh in plain white and attaches it to the object. CreateMesh
 * passes the component's fields to the static CreateCylinder, swaps the result into a MeshFilter
 * and adds a MeshRenderer only when none exists. CreateCylinder lays out a bottom center and ring
 * and duplicates them at the given height. It then fills colors, planar uvs and explicit normals,
 * and writes one triangle list covering both caps and the sides through CreateTriangle.
 */
using UnityEngine;

public class Cylinder : MonoBehaviour
{
	/// <summary>
	/// Points per ring; CreateCylinder produces d + 1 vertices per cap and 4d triangles.
	/// </summary>
	public int detail = 8;
	
	public float radiusX = 1.0f;
	public float radiusY = 0.5f;
	
	public float height = 1.0f;

    public void CreateMesh()
    {
        Mesh mesh = CreateCylinder(this.detail, this.radiusX, this.radiusY, this.height);

        MeshFilter meshFilter = this.GetComponent<MeshFilter>();

        if(meshFilter == null)
        {
            meshFilter = this.gameObject.AddComponent<MeshFilter>();
        }

        // Each call makes a new Mesh, so the previous shared mesh is destroyed before it is
        // replaced.
        if(meshFilter.sharedMesh != null)
        {
            Object.Destroy(meshFilter.sharedMesh);
        }

        meshFilter.sharedMesh = mesh;

        MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();

        // Material and renderer settings are applied only to a renderer created here; an existing
        // renderer keeps its own.
        if(this.GetComponent<MeshRenderer>() == null)
        {
            meshRenderer = this.gameObject.AddComponent<MeshRenderer>();

            meshRenderer.sharedMaterial = new Material(ShaderID.Diffuse);

            meshRenderer.DisableShadowAndReflectionSettings();
        }
    }

    /// <summary>
    /// Creates a cylinder mesh
    /// </summary>
    /// <param name="d">Detail</param>
    /// <param name="rx">Radius x</param>
    /// <param name="ry">Radius Y</param>
    /// <param name="h">Height</param>
    public static Mesh CreateCylinder(int d, float rx, float ry, float h)
    {
        // Vertices per cap are a center plus d ring points. With d = 8 that is 9 per cap and 18 in
        // total: 0 is the bottom center, 1..8 the bottom ring, 9 the top center and 10..17 the top
        // ring.
        int extraVertices = d + 1;

        int numVertices = extraVertices * 2;
        
        float incr = 360f / (float)d;

        Vector3[] vertices = new Vector3[numVertices];

        vertices[0] = new Vector3(0, 0, 0);

        for(int i = 1; i < numVertices; i ++) 
        {
            if(i < extraVertices) 
            {
                // The ring starts one increment past zero, so vertex d lands on 360 degrees; with
                // d = 8, vertex 1 sits at 45 degrees.
                float angle = incr * (float)i * Mathf.Deg2Rad;

                vertices[i] = new Vector3(Mathf.Cos(angle) * rx, 0f, Mathf.Sin(angle) * ry);
            }
            else if(i >= extraVertices) 
            {
                // Copies the matching bottom vertex and raises it to h; i = extraVertices copies
                // vertex 0, which gives the top center.
                vertices[i] = vertices[i - extraVertices];

                vertices[i].y = h;
            }
        }
        
        // UVs
        Color color = Constant.Color.white;

        // Width & Height
        float width = 2.0f * rx;
        float height = 2.0f * ry;
        
        Vector2[] uvs = new Vector2[numVertices];
        Color[] colors = new Color[numVertices];

        // Planar projection over the x/z bounding box: x = -rx maps to u 0, the center to 0.5 and
        // x = rx to 1. Top and bottom vertices get identical uvs.
        for(int i = 0; i < numVertices; i ++)
        {
            // Vertex - Radius & OffsetX
            float x = ((vertices[i].x + rx) / width);

            // Vertex - Radius & OffsetY
            float y = ((vertices[i].z + ry) / height);

            uvs[i] = new Vector2(x, y);

            colors[i] = color;
        }

        // Normal
        Vector3[] normals = new Vector3[numVertices];

        for(int i = 0; i < numVertices; i ++) 
        {
            if(i == 0) 
            {
                normals[i] = Constant.Vector3.down;
            }
            else if(i == extraVertices)
            {
                normals[i] = Constant.Vector3.up;
            }
            else if(i < extraVertices) 
            {
                // Ring normals point from their cap's center toward the vertex; center and ring
                // share a height, so these normals are horizontal.
                normals[i] = (vertices[i] - vertices[0]).normalized;
            }
            else if(i > extraVertices) 
            {
                normals[i] = (vertices[i] - vertices[extraVertices]).normalized;
            }
        }

        // Triangles
        int[] triangles = new int[d * 12];

        // Twelve indices per point: one bottom triangle, one top triangle and two side triangles.
        int triangleIndex = 0;

        int triangleOffset = 1;

        // triangleOffset walks the bottom ring 1..d, then the top ring d+2..2d+1, then the bottom
        // ring again for the sides. Each pass writes 3 indices in the cap sections and 6 in the
        // side section.
        while(triangleIndex < triangles.Length)
        {
            // Bottom cap
            if(triangleIndex < (d * 3))
            {
                if(triangleOffset < d)
                {
                    CreateTriangle(ref triangles, triangleIndex, 0, triangleOffset, triangleOffset + 1);
                }
                else
                {
                    // The last bottom triangle wraps back to vertex 1; with d = 8 it is (0, 8, 1).
                    CreateTriangle(ref triangles, triangleIndex, 0, triangleOffset, 1);
                }
            }
            // Top cap
            else if(triangleIndex < (d * 6)) 
            {
                // If triangle offset == vertices center, +1, 
                // so the center vertice doesn't get used by
                // the triangle below.
                if(triangleOffset == extraVertices) 
                {
                    triangleOffset ++;
                }

                if(triangleOffset < ((d * 2) + 1))
                {
                    // The top cap lists o+1 before o, the reverse of the bottom cap, so the two
                    // caps wind in opposite directions.
                    CreateTriangle(ref triangles, triangleIndex, extraVertices, triangleOffset + 1, triangleOffset);
                }
                else
                {
                    // The last top triangle wraps to the first top ring vertex; with d = 8 it is
                    // (9, 10, 17).
                    CreateTriangle(ref triangles, triangleIndex, extraVertices, extraVertices + 1, triangleOffset);
                }
            }
            // Side rectangles
            else 
            {
                // If triangle offset == vertices count, set to 1,
                // so the last triangle doesn't use more vertices
                // then listed in the array.
                if(triangleOffset == numVertices)
                {
                    // Set to 1, not 0 due we use the center vertice of 0.
                    triangleOffset = 1;
                }

                if(triangleOffset < d)
                {
                    // Quad between bottom points o and o+1 and the top points directly above them,
                    // o+extraVertices and o+extraVertices+1.
                    CreateTriangle(ref triangles, triangleIndex, triangleOffset + 1, triangleOffset, triangleOffset + extraVertices);
                    
                    CreateTriangle(ref triangles, triangleIndex + 3, triangleOffset + 1, triangleOffset + extraVertices, triangleOffset + extraVertices + 1);
                }
                else
                {
                    CreateTriangle(ref triangles, triangleIndex, 1, triangleOffset, triangleOffset + extraVertices);
                    
                    // The last quad wraps from bottom d and top 2d+1 back to bottom 1 and top
                    // 1+extraVertices; with d = 8 these are 8, 17, 1 and 10.
                    CreateTriangle(ref triangles, triangleIndex + 3, 1, triangleOffset + extraVertices, 1 + extraVertices);
                }

                // Each rectangle uses two triangles
                triangleIndex += 3;
            }

            triangleIndex += 3;

            triangleOffset ++;
        }

        Mesh cylinderMesh = new Mesh();

        cylinderMesh.name = "Cylinder";

        cylinderMesh.vertices = vertices;
        cylinderMesh.colors = colors;
        cylinderMesh.uv = uvs;
        // Normals come from the array above rather than being recalculated; only bounds are
        // recalculated.
        cylinderMesh.normals = normals;
        cylinderMesh.triangles = triangles;

        cylinderMesh.RecalculateBounds();

        return cylinderMesh;
    }

    /// <summary>
    /// Writes one triangle's three vertex indices starting at position i.
    /// </summary>
    private static void CreateTriangle(ref int[] triangles, int i, int a, int b, int c)
    {
        triangles[i + 0] = a;
        triangles[i + 1] = b;
        triangles[i + 2] = c;
    }
}
