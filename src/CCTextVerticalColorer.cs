/// <summary>
/// Paints a vertical gradient over each visible glyph quad of a CCText, from bottomColor at the
/// text's lowest bound to topColor at its highest, and then writes the vertex and color arrays back
/// to the mesh.
/// </summary>
public sealed class CCTextVerticalColorer : CCTextModifier
{
    public UnityEngine.Color topColor = UnityEngine.Color.white;
    public UnityEngine.Color bottomColor = UnityEngine.Color.red;
    public override void Modify(CCText text)
    {
        float minY = text.minBounds.y;
        float reversedHeight = 1f / (text.maxBounds.y - minY);

        UnityEngine.Vector3[] verts = text.vertices;
        UnityEngine.Color[] colors = text.colors;

        int charactersLength = text.Length;

        for (int charIdx = 0, vertIdx = 0; charIdx < charactersLength; charIdx++)
        {
            char character = text[charIdx];

            // Space and control characters (code 32 or below) have no quad, so vertIdx stays where
            // it is for them.
            if (character <= ' ')
            {
                continue;
            }

            // The fraction is the vertex height above minY times one over the text height.
            // Color.Lerp clamps it to 0..1, so with minY 0 and maxY 10 a vertex at y 7.5 gets 75%
            // topColor.
            UnityEngine.Color topLeftColor = UnityEngine.Color.Lerp(this.bottomColor, this.topColor, (verts[vertIdx].y - minY) * reversedHeight);
            UnityEngine.Color bottomRightColor = UnityEngine.Color.Lerp(this.bottomColor, this.topColor, (verts[vertIdx + 2].y - minY) * reversedHeight);

            // Vertices 0 and 1 take the color sampled at vertex 0, and vertices 2 and 3 take the
            // one sampled at vertex 2.
            colors[vertIdx + 0] = topLeftColor;
            colors[vertIdx + 1] = topLeftColor;

            colors[vertIdx + 2] = bottomRightColor;
            colors[vertIdx + 3] = bottomRightColor;

            vertIdx += 4;
        }

        text.mesh.vertices = verts;
        text.mesh.colors = colors;
    }
}
