/*
 * Builds a flat elliptic disc, optionally ringed by a border that fades to transparent, inside a
 * CachedMesh and shows it on the object. CreateMesh makes a fresh CachedMesh, fills it through
 * Create and hooks it to a MeshFilter, adding a MeshRenderer if needed and optionally texturing it
 * from a sprite. Create grows the cached buffers and takes them through the getters. It writes
 * vertices, uvs, colors and a triangle fan plus border quads, then hands them back through the
 * setters. UpdateMesh later moves only the center vertex up or down.
 */
using UnityEngine;

public class Ellipse : MonoBehaviour 
{
    /// <summary>
    /// Number of points on the ellipse rim.
    /// </summary>
    public int detail = 8;
    
    public float radiusX = 1.0f;
    public float radiusY = 0.5f;

    /// <summary>
    /// Per-side uv trims used only when a sprite is set: x trims the low edge of that axis and y
    /// the high edge, in normalized texture units.
    /// </summary>
    public Vector2 offsetX = Constant.Vector2.zero;
    public Vector2 offsetY = Constant.Vector2.zero;

    public Sprite sprite = null;

    /// <summary>
    /// Width added to both radii for the border ring; zero or negative means no border.
    /// </summary>
    public float borderWidth = 0f;

    public Color meshColor = Constant.Color.white;

    private CachedMesh mMesh;

    /// <summary>
    /// Last center height applied by UpdateMesh; it starts at 0, the height Create gives the
    /// center.
    /// </summary>
    private float mLastCenter;

    /// <summary>
    /// A mesh already built by an earlier CreateMesh call is kept.
    /// </summary>
    void Awake()
    {
        if(this.mMesh == null)
        {
            this.CreateMesh();
        }
    }

    public void CreateMesh()
    {
        // Each call makes a new CachedMesh; the object name and instance id label its error
        // messages.
        this.mMesh = new CachedMesh(this.name + "_" + this.gameObject.GetInstanceID());

        // Create ellipse
        CreateEllipse(this.detail, this.radiusX, this.radiusY, this.sprite, this.offsetX, this.offsetY, this.borderWidth, this.meshColor, ref this.mMesh);

        MeshFilter meshFilter = this.GetComponent<MeshFilter>();

        if(meshFilter == null)
        {
            meshFilter = this.gameObject.AddComponent<MeshFilter>();
        }

        meshFilter.sharedMesh = this.mMesh.mesh;

        MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();

        if(this.GetComponent<MeshRenderer>() == null)
        {
            meshRenderer = this.gameObject.AddComponent<MeshRenderer>();

            meshRenderer.sharedMaterial = new Material(ShaderID.Diffuse);

            meshRenderer.DisableShadowAndReflectionSettings();
        }

        if(this.sprite != null)
        {
            // The texture goes on the shared material, so every renderer sharing that material
            // shows it.
            meshRenderer.sharedMaterial.mainTexture = this.sprite.texture;
        }
    }

    /// <summary>
    /// Changes of 0.001 or less are skipped; since mLastCenter starts at 0, a first call with
    /// center 0 does nothing.
    /// </summary>
    public void UpdateMesh(float center)
    {
        // This isn't really optimized, but it works.
        if(this.mMesh != null && Mathf.Abs(this.mLastCenter - center) > 0.001f)
        {
            this.mLastCenter = center;

            // The getter returns the live buffer. After it is edited in place, the setter copies
            // it into the other buffer and pushes that to the mesh. Normals are not recalculated.
            Vector3[] vertices = this.mMesh.vertices;

            vertices[0].y = center;

            this.mMesh.vertices = vertices;

            this.mMesh.mesh.RecalculateBounds();
        }
    }

    public static void CreateEllipse(int detail, float radiusX, float radiusY, float _borderWidth, Color _meshColor, ref CachedMesh mesh)
    {
        // With no sprite and zero offsets, the uvs span the full 0..1 range.
        Create(detail, radiusX, radiusY, null, Constant.Vector2.zero, Constant.Vector2.zero, _borderWidth, _meshColor, ref mesh);
    }

    public static void CreateEllipse(int detail, float radiusX, float radiusY, Sprite sprite, Vector2 offsetX, Vector2 offsetY, float _borderWidth, Color _meshColor, ref CachedMesh mesh)
    {
        Create(detail, radiusX, radiusY, sprite, offsetX, offsetY, _borderWidth, _meshColor, ref mesh);
    }

    private static void Create(int d, float rx, float ry, Sprite sprite, Vector2 offsetX, Vector2 offsetY, float _borderWidth, Color _meshColor, ref CachedMesh m)
    {
        // Negative widths are clamped, so only a positive width adds the border ring.
        _borderWidth = Mathf.Max(_borderWidth, 0f);

        bool hasBorder = _borderWidth > 0f;

        // Center plus one vertex per point, and one more per point for the border
        int numVertices = d + 1;

        // With d = 8 there are 9 vertices, or 17 with a border: 0 is the center, 1..8 the rim and
        // 9..16 the border, each border vertex at the same angle as rim vertex i - d.
        if(hasBorder)
        {
            numVertices += d;
        }

        // Set the rotation increase
        float incr = 360f / (float)d;

        // Buffers only grow, so this must run before the arrays are fetched below, or writes past
        // the old capacity would throw.
        m.UpdateVertexAmount(numVertices);

        Vector3[] vertices = m.vertices;
        
        // Always center first!
        vertices[0] = new Vector3(0, 0, 0);

        float borderRadiusX = (rx + _borderWidth);
        float borderRadiusY = (ry + _borderWidth);

        // Angles start at 0, so rim vertex 1 lies on the positive x axis.
        for(int i = 0; i < d; i ++)
        {
            // Calculate current point
            float point = incr * i * Mathf.Deg2Rad;

            // Determine size
            vertices[i + 1] = new Vector3(Mathf.Cos(point) * rx, 0f, Mathf.Sin(point) * ry);

            // Create border
            if(hasBorder)
            {
                vertices[i + 1 + d] = new Vector3(Mathf.Cos(point) * borderRadiusX, 0f, Mathf.Sin(point) * borderRadiusY);
            }
        }

        // UVs
        Vector2 UvOffsetX = new Vector2(0f, 1f);
        Vector2 UvOffsetY = new Vector2(0f, 1f);

        // UV Offset
        if(sprite != null)
        {
            // Textures can be packed, so we need to consider the UV customization through size and offsets
            float width = sprite.texture.width;
            float height = sprite.texture.height;

            Rect rect = sprite.textureRect;

            // X
            UvOffsetX.x = (((rect.x) / width) + offsetX.x);
            UvOffsetX.y = (((rect.x + rect.width) / width) - offsetX.y);
            
            // Y
            UvOffsetY.x = (((rect.y) / height) + offsetY.x);
            UvOffsetY.y = (((rect.y + rect.height) / height) - offsetY.y);
        }
        
        // Width & Height
        float width2 = 2.0f * borderRadiusX;
        float height2 = 2.0f * borderRadiusY;

        Vector2[] uvs = m.uv;

        // Maps x from -borderRadiusX..borderRadiusX onto the uv range, so the outermost ring
        // reaches the edges and the center sits at the midpoint; without a border, the rim itself
        // reaches the edges.
        for(int n = 0; n < numVertices; n ++)
        {
            // Vertex - Radius & OffsetX
            float x = UvOffsetX.x + ((UvOffsetX.y - UvOffsetX.x) * ((vertices[n].x + borderRadiusX) / width2));

            // Vertex - Radius & OffsetY
            float y = UvOffsetY.x + ((UvOffsetY.y - UvOffsetY.x) * ((vertices[n].z + borderRadiusY) / height2));

            uvs[n] = new Vector2(x, y);
        }

        // Colors
        Color[] colors = m.colors;
        
        // Gradient.
        for(int i = 0; i < numVertices; i ++)
        {
            // Indices 0..d, the center and rim, keep the full color; border vertices get alpha 0,
            // which fades the disc toward its outer edge.
            colors[i] = i <= d ? _meshColor : new Color(_meshColor.r, _meshColor.g, _meshColor.b, 0f);
        }

        // Triangles: three indices per point
        int numTriangles = d * 3;
        
        // Border adjusment: two more triangles per point
        if(hasBorder == true) 
        {
            // With d = 8 the fan needs 24 indices and the border 48 more, 72 in all.
            numTriangles += (((d * 2) * 3));
        }

        // Update internal array
        m.UpdateTriangleAmount(numTriangles);
        
        int[] triangles = m.triangles;

        int index = 0;
        int offset = 1;

        // One pass per rim point, with offset running 1..d; border indices are written in the same
        // pass into the region after the fan.
        while(index < d * 3)
        {
            // Triangle = 3 Indices - Rectangle = 2 Triangles
            if(offset < d)
            {
                triangles[index + 0] = 0;
                triangles[index + 1] = offset + 1;
                triangles[index + 2] = offset;
            
                if(hasBorder)
                {
                    // Each point gets six border slots after the 3d fan slots; with d = 8, index 0
                    // writes 24..29 and index 3 writes 30..35.
                    int borderTriangle = (index * 2) + (d * 3);

                    // Quad between rim points offset and offset+1 and their border counterparts,
                    // each d further along the vertex array.
                    triangles[borderTriangle + 0] = offset;
                    triangles[borderTriangle + 1] = offset + 1;
                    triangles[borderTriangle + 2] = offset + d;

                    triangles[borderTriangle + 3] = offset + 1;
                    triangles[borderTriangle + 4] = offset + d + 1;
                    triangles[borderTriangle + 5] = offset + d;
                }
            }
            else // If last triangle, connect to begin!
            {
                // Just connect the mesh correctly.
                triangles[index + 0] = 0;
                triangles[index + 1] = 1;
                triangles[index + 2] = offset;
            
                if(hasBorder)
                {
                    int borderTriangle = (index * 2) + (d * 3);

                    // The last quad wraps to rim vertex 1 and border vertex 1+d; with d = 8 these
                    // are rim 8 and 1 and border 16 and 9.
                    triangles[borderTriangle + 0] = offset;
                    triangles[borderTriangle + 1] = 1;
                    triangles[borderTriangle + 2] = offset + d;

                    triangles[borderTriangle + 3] = 1;
                    triangles[borderTriangle + 4] = 1 + d;
                    triangles[borderTriangle + 5] = offset + d;
                }
            }

            index += 3;

            offset ++;
        }

        // Apply to the cached mesh ( RecalculateBounds & Normals )
        m.vertices = vertices;
        // Each setter swaps to its other buffer and copies the array in, so passing back the
        // arrays fetched above is allowed.
        m.uv = uvs;
        m.colors = colors;
        // Triangles are assigned after vertices, so the mesh already holds the vertex count these
        // indices refer to.
        m.triangles = triangles;

        m.mesh.RecalculateBounds();
        // Normals are computed from the final vertices and triangles.
        m.mesh.RecalculateNormals();
    }
}
