/*
 * Wraps a dynamic Unity Mesh and keeps two pre-sized buffers for each vertex stream (positions,
 * uv, uv2, colors) and for the triangle indices. Each setter flips that stream's index to the
 * other buffer, clears it, copies the caller's array in and assigns it to the mesh, so that buffer
 * is what the getter returns next. Callers size the buffers first with UpdateVertexAmount and
 * UpdateTriangleAmount. They then fetch arrays through the getters, edit them in place and hand
 * them back through the setters. The getters return the live internal arrays, not copies.
 */
using UnityEngine;

public class CachedMesh
{
    /// <summary>
    /// Capacity of every per-vertex buffer; it only grows, through UpdateVertexAmount.
    /// </summary>
    private int mVertexCount;
    /// <summary>
    /// Capacity of each triangle index buffer; it only grows, through UpdateTriangleAmount.
    /// </summary>
    private int mTriangleCount;

    /// <summary>
    /// Two position buffers; mVertexIndex (0 or 1) picks the one the getter returns and the mesh
    /// last received. Each stream flips its own index, so indices of different streams can differ.
    /// </summary>
    private Vector3[][] mVertices;
    private int mVertexIndex;

    private Vector2[][] mUvs;
    private int mUvIndex;

    private Vector2[][] mSecondUvs;
    private int mSecondUvIndex;

    private Color[][] mColors;
    private int mColorIndex;

    private int[][] mTriangles;
    private int mTriangleIndex;

    /// <summary>
    /// Prefix for the error messages the setters log.
    /// </summary>
    private string mIdentifier = string.Empty;

    public CachedMesh(string identifier)
    {
        // The mesh exists before any buffer, so every assignment below has a target.
        this.mesh = new Mesh();
        this.mesh.name = "CustomMesh";

        // MarkDynamic tells Unity this mesh's data will be replaced often.
        this.mesh.MarkDynamic();

        // Both capacities start at zero, so every buffer below is an empty array until an
        // Update...Amount call grows it.
        this.mVertexCount = 0;
        this.mTriangleCount = 0;

        this.mIdentifier = identifier;

        // Vertices
        this.mVertices = new Vector3[2][];
        this.mVertices[0] = new Vector3[this.mVertexCount];
        this.mVertices[1] = new Vector3[this.mVertexCount];

        // All index fields are still 0 here, so the mesh receives buffer 0 of each stream.
        this.mesh.vertices = this.mVertices[this.mVertexIndex];

        // Uv
        this.mUvs = new Vector2[2][];
        this.mUvs[0] = new Vector2[this.mVertexCount];
        this.mUvs[1] = new Vector2[this.mVertexCount];

        this.mesh.uv = this.mUvs[this.mUvIndex];

        // Uv2
        this.mSecondUvs = new Vector2[2][];
        this.mSecondUvs[0] = new Vector2[this.mVertexCount];
        this.mSecondUvs[1] = new Vector2[this.mVertexCount];

        this.mesh.uv2 = this.mSecondUvs[this.mSecondUvIndex];

        // Color
        this.mColors = new Color[2][];
        this.mColors[0] = new Color[this.mVertexCount];
        this.mColors[1] = new Color[this.mVertexCount];

        this.mesh.colors = this.mColors[this.mColorIndex];

        // Triangles
        this.mTriangles = new int[2][];
        this.mTriangles[0] = new int[this.mTriangleCount];
        this.mTriangles[1] = new int[this.mTriangleCount];

        this.mesh.triangles = this.mTriangles[this.mTriangleIndex];
    }

    /// <summary>
    /// The Unity mesh every setter pushes into; callers attach it to a MeshFilter and recalculate
    /// bounds or normals on it themselves.
    /// </summary>
    public Mesh mesh
    {
        get; private set;
    }

    public Vector3[] vertices
    {
        get
        {
            return this.mVertices[this.mVertexIndex];
        }
        set
        {
            // The index flips before the length check, so even when the array is rejected and
            // nothing is copied, later reads come from the other buffer.
            this.mVertexIndex = 1 - this.mVertexIndex;

            if(value.Length <= this.mVertices[this.mVertexIndex].Length)
            {
                // The target is always the buffer the getter did not just return, so a caller can
                // pass back the array it got from the getter: clearing the target leaves that
                // source intact. Clearing first puts zero vectors in the tail when the input is
                // shorter; with capacity 17 and 9 inputs, entries 9..16 sit at the origin.
                System.Array.Clear(this.mVertices[this.mVertexIndex], 0, this.mVertices[this.mVertexIndex].Length);
                System.Array.Copy(value, this.mVertices[this.mVertexIndex], value.Length);

                // If the provided vertices exceed the internal array, reset triangles to null.
                if(value.Length > this.mVertices[this.mVertexIndex].Length)
                {
                    this.mesh.triangles = null;
                }

                // The whole buffer at full capacity goes to the mesh, not just value.Length
                // entries.
                this.mesh.vertices = this.mVertices[this.mVertexIndex];
            }
            else
            {
                // An oversized array is only logged; the mesh keeps its previous positions.
                Debug.LogError(this.mIdentifier + ": Provided vertex array exceeds the internal size. Please use the \"UpdateVertexAmount()\" function, to increase the array size.");
            }
        } 
    }

    public Vector2[] uv
    {
        get
        {
            return this.mUvs[this.mUvIndex];
        }
        set
        {
            // Same double-buffer swap as vertices; uv buffers share the vertex capacity.
            this.mUvIndex = 1 - this.mUvIndex;

            if(value.Length <= this.mUvs[this.mUvIndex].Length)
            {
                System.Array.Clear(this.mUvs[this.mUvIndex], 0, this.mUvs[this.mUvIndex].Length);
                System.Array.Copy(value, this.mUvs[this.mUvIndex], value.Length);

                this.mesh.uv = this.mUvs[this.mUvIndex];
            }
            else
            {
                Debug.LogError(this.mIdentifier + ": Provided uv array exceeds the internal size. Please use the \"UpdateVertexAmount()\" function, to increase the array size.");
            }
        }
    }

    public Vector2[] uv2
    {
        get
        {
            return this.mSecondUvs[this.mSecondUvIndex];
        }
        set
        {
            // The second UV channel swaps the same way, with an index independent of the first
            // channel's.
            this.mSecondUvIndex = 1 - this.mSecondUvIndex;

            if(value.Length <= this.mSecondUvs[this.mSecondUvIndex].Length)
            {
                System.Array.Clear(this.mSecondUvs[this.mSecondUvIndex], 0, this.mSecondUvs[this.mSecondUvIndex].Length);
                System.Array.Copy(value, this.mSecondUvs[this.mSecondUvIndex], value.Length);

                this.mesh.uv2 = this.mSecondUvs[this.mSecondUvIndex];
            }
            else
            {
                Debug.LogError(this.mIdentifier + ": Provided uv2 array exceeds the internal size. Please use the \"UpdateVertexAmount()\" function, to increase the array size.");
            }
        }
    }

    public Color[] colors
    {
        get
        {
            return this.mColors[this.mColorIndex];
        }
        set
        {
            // Colors share the vertex capacity and swap the same way.
            this.mColorIndex = 1 - this.mColorIndex;

            if(value.Length <= this.mColors[this.mColorIndex].Length)
            {
                System.Array.Clear(this.mColors[this.mColorIndex], 0, this.mColors[this.mColorIndex].Length);
                System.Array.Copy(value, this.mColors[this.mColorIndex], value.Length);

                this.mesh.colors = this.mColors[this.mColorIndex];
            }
            else
            {
                Debug.LogError(this.mIdentifier + ": Provided color array exceeds the internal size. Please use the \"UpdateVertexAmount()\" function, to increase the array size.");
            }
        }
    }

    public int[] triangles
    {
        get
        {
            return this.mTriangles[this.mTriangleIndex];
        }
        set
        {
            // Triangle buffers have their own capacity, set by UpdateTriangleAmount rather than by
            // the vertex count.
            this.mTriangleIndex = 1 - this.mTriangleIndex;

            if(value.Length <= this.mTriangles[this.mTriangleIndex].Length)
            {
                // Slots past value.Length stay 0 after clearing, so a short input leaves trailing
                // (0, 0, 0) triples that reference only vertex 0.
                System.Array.Clear(this.mTriangles[this.mTriangleIndex], 0, this.mTriangles[this.mTriangleIndex].Length);
                System.Array.Copy(value, 0, this.mTriangles[this.mTriangleIndex], 0, value.Length);
                
                this.mesh.triangles = this.mTriangles[this.mTriangleIndex];
            }
            else
            {
                Debug.LogError(this.mIdentifier + ": Provided triangle array exceeds the internal size. Please use the \"UpdateVertexAmount()\" function, to increase the array size.");
            }
        }
    }

    /// <summary>
    /// Updates the vertex amount
    /// </summary>
    /// <param name="numVertices">Number of vertices</param>
    public void UpdateVertexAmount(int numVertices)
    {
        // Only growth is handled: a count at or below the current capacity leaves every buffer and
        // the mesh untouched. Triangle buffers are not resized here.
        if(numVertices > this.mVertexCount)
        {
            this.mVertexCount = numVertices;

            // Vertices
            Vector3[] oldVertices = this.mVertices[this.mVertexIndex];

            // The current buffer is read before either slot is replaced, so its contents survive
            // into both new arrays; growing from 9 to 17 keeps entries 0..8 and zero-fills 9..16.
            this.mVertices[0] = new Vector3[numVertices];
            System.Array.Copy(oldVertices, this.mVertices[0], oldVertices.Length);

            this.mVertices[1] = new Vector3[numVertices];
            System.Array.Copy(oldVertices, this.mVertices[1], oldVertices.Length);

            // The index is unchanged, so the mesh gets the grown copy of the current buffer.
            this.mesh.vertices = this.mVertices[this.mVertexIndex];
            
            // Uvs
            Vector2[] oldUvs = this.mUvs[this.mUvIndex];

            this.mUvs[0] = new Vector2[numVertices];
            System.Array.Copy(oldUvs, this.mUvs[0], oldUvs.Length);

            this.mUvs[1] = new Vector2[numVertices];
            System.Array.Copy(oldUvs, this.mUvs[1], oldUvs.Length);

            this.mesh.uv = this.mUvs[this.mUvIndex];
            
            // Secondary Uvs
            Vector2[] oldSecondUvs = this.mSecondUvs[this.mSecondUvIndex];

            this.mSecondUvs[0] = new Vector2[numVertices];
            System.Array.Copy(oldSecondUvs, this.mSecondUvs[0], oldSecondUvs.Length);

            this.mSecondUvs[1] = new Vector2[numVertices];
            System.Array.Copy(oldSecondUvs, this.mSecondUvs[1], oldSecondUvs.Length);

            this.mesh.uv2 = this.mSecondUvs[this.mSecondUvIndex];
            
            // Color
            Color[] oldColors = this.mColors[this.mColorIndex];

            this.mColors[0] = new Color[numVertices];
            System.Array.Copy(oldColors, this.mColors[0], oldColors.Length);

            this.mColors[1] = new Color[numVertices];
            System.Array.Copy(oldColors, this.mColors[1], oldColors.Length);

            this.mesh.colors = this.mColors[this.mColorIndex];
        }
    }

    /// <summary>
    /// Updates the triangle amount
    /// </summary>
    /// <param name="numTriangles">Number of triangles</param>
    public void UpdateTriangleAmount(int numTriangles)
    {
        // Grows both triangle buffers and copies the current indices into each. Unlike
        // UpdateVertexAmount it assigns nothing to the mesh, which keeps its old triangles until
        // the triangles setter runs.
        if(numTriangles > this.mTriangleCount)
        {
            this.mTriangleCount = numTriangles;

            // Triangles
            int[] oldTriangles = this.mTriangles[this.mTriangleIndex];

            this.mTriangles[0] = new int[numTriangles];
            System.Array.Copy(oldTriangles, this.mTriangles[0], oldTriangles.Length);

            this.mTriangles[1] = new int[numTriangles];
            System.Array.Copy(oldTriangles, this.mTriangles[1], oldTriangles.Length);
        }
    }
}
