using UnityEngine;

/// <summary>
/// Flat ring in the XY plane with three rings of vertices: transparent at the inner radius, solid
/// from the fade radius to the outer radius.
/// </summary>
public class Hole : MonoBehaviour 
{
    private CachedMesh mMesh;

    /// <summary>
    /// Creates a hole mesh
    /// </summary>
    /// <param name="points">The number of points</param>
    /// <param name="innerRadius">Inner Radius</param>
    /// <param name="fadeRadius">Fade Radius</param>
    /// <param name="outerRadius">Outer Radius</param>
    /// <param name="color">Color</param>
    /// <param name="material">Material, required for rendering</param>
    public static Hole Create(int points, float innerRadius, float fadeRadius, float outerRadius, Color color, Material material)
    {
        // Three vertices per point: inner, fade and outer.
        int vertexCount = points * 3;
        
        // Twelve indices per point, forming two quads of two triangles each.
        int triangleCount = points * 12;

        GameObject go = new GameObject("Hole");

        Hole hole = go.AddComponent<Hole>();

        hole.mMesh = new CachedMesh("HoleMesh_" + go.GetInstanceID());

        hole.mMesh.UpdateVertexAmount(vertexCount);
        hole.mMesh.UpdateTriangleAmount(triangleCount);
        
        // Get Vertices, Uvs, Colors, Triangles
        Vector3[] vertices = hole.mMesh.vertices;
        Vector2[] uvs = hole.mMesh.uv;
        Color[] colors = hole.mMesh.colors;
        int[] triangles = hole.mMesh.triangles;

        // Increase
        float increase = (Mathf.PI * 2.0f) / (float)points;

        // Lerps
        float lerp1 = (fadeRadius - innerRadius) / (outerRadius - innerRadius);

        // Colors
        Color innerColor = new Color(color.r, color.g, color.b, 0f);
        Color outerColor = new Color(color.r, color.g, color.b, color.a);

        for(int i = 0; i < points; i ++)
        {
            // Temp, since we need to constantly use them
            float a = Mathf.Cos(i * increase);
            float b = Mathf.Sin(i * increase);
            
            // Vertex Ids
            // 0 - points - 1 ( Inner Vertex )
            // points - points * 2 - 1 ( Fade Vertex )
            // point * 2 - points * 3 - 1 ( Outer Vertex )
            int innerVertex = i;
            int fadeVertex = i + points;
            int outerVertex = i + (points * 2);

            // Uvs
            float u = (float)i / (float)(points - 1);

            // Inner Inner Poly Vertex
            vertices[innerVertex] = new Vector3(b * innerRadius, a * innerRadius, 0f);
            uvs[innerVertex] = new Vector2(u, 0);
            colors[innerVertex] = innerColor;

            // Fade Inner Poly Vertex
            vertices[fadeVertex] = new Vector3(b * fadeRadius, a * fadeRadius, 0f);
            uvs[fadeVertex] = new Vector2(u, lerp1);
            colors[fadeVertex] = outerColor;

            // Outer Poly Vertex
            vertices[outerVertex] = new Vector3(b * outerRadius, a * outerRadius, 0f);
            uvs[outerVertex] = new Vector2(u, 1f);
            colors[outerVertex] = outerColor;
            
            // The last point of each ring wraps to the first point of the same ring to close the
            // loop.
            int nextInnerVertex = innerVertex == (points - 1) ? 0 : innerVertex + 1;
            int nextFadeVertex = fadeVertex == ((points * 2) - 1) ? points : fadeVertex + 1;
            int nextOuterVertex = outerVertex == ((points * 3) - 1) ? points * 2 : outerVertex + 1;
            
            // Triangles ( Each triangle has a triangle index, so we need to calculate our triangle id here )
            int triangleIndex = i * 12;

            // The inner-to-fade quad carries the alpha gradient. The fade-to-outer quad below is
            // solid.
            CreateTriangle(triangles, triangleIndex, innerVertex, fadeVertex, nextFadeVertex);
            CreateTriangle(triangles, triangleIndex + 3, nextFadeVertex, nextInnerVertex, innerVertex);

            CreateTriangle(triangles, triangleIndex + 6, fadeVertex, outerVertex, nextOuterVertex);
            CreateTriangle(triangles, triangleIndex + 9, nextOuterVertex, nextFadeVertex, fadeVertex);
        }

        hole.mMesh.vertices = vertices;
        hole.mMesh.uv = uvs;
        hole.mMesh.colors = colors;
        hole.mMesh.triangles = triangles;

        hole.mMesh.mesh.RecalculateBounds();
        hole.mMesh.mesh.RecalculateNormals();

        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.mesh = hole.mMesh.mesh;

        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = material;

        meshRenderer.DisableShadowAndReflectionSettings();
        
        return hole;
    }

    private static void CreateTriangle(int[] triangles, int arrayIndex, int a, int b, int c)
    {
        triangles[arrayIndex + 0] = a;
        triangles[arrayIndex + 1] = b;
        triangles[arrayIndex + 2] = c;
    }
}
