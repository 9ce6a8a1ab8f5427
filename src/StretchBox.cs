/*
 * Builds and owns a GameObject whose 16-vertex, 9-quad mesh draws a sprite as a nine-slice box.
 * The corner pieces keep a fixed size, while the edge and centre pieces stretch to fill the width
 * and height. The constructor creates the object and renderer, sets up the material and builds the
 * mesh; SetSize rebuilds the mesh, and SetColor rewrites the vertex colours.
 */
using UnityEngine;

//Simple 9-sliced box. Includes logic for stretching, but not repetition 
public class StretchBox
{
    public GameObject gameObject;
    protected MeshFilter mMeshFilter;
    protected MeshRenderer mMeshRenderer;
    protected CachedMesh mMesh;

    private Material mMaterial;

    private float _width;
    private float _height;

    private float mBorderSize;
	private Sprite mStretchBoxSprite;
    private Color mColor;

	public float width
	{
		get
		{
			return _width;
		}

		private set
		{
			_width = value;
		}
	}

	public float height
	{
		get
		{
			return _height;
		}

		private set
		{
			_height = value;
		}
	}

	public StretchBox(float width, float height, float borderSize, Sprite stretchBoxSprite, Material material, bool createNewMaterialInstance = false)
    {
        this.width = width;
        this.height = height;
        mBorderSize = borderSize;
        mMaterial = material;
        mStretchBoxSprite = stretchBoxSprite;
        mColor = Constant.Color.white;

        mMesh = new CachedMesh("Stretchbox_Mesh");

        gameObject = new GameObject("StretchBox");
        mMeshFilter = gameObject.AddComponent<MeshFilter>();
        mMeshRenderer = gameObject.AddComponent<MeshRenderer>();
        mMeshRenderer.DisableShadowAndReflectionSettings();

        mMeshFilter.mesh = mMesh.mesh;

        // Renderer.material gives this renderer its own material instance, so the texture change
        // stays local. The sharedMaterial branch writes the texture into the shared material,
        // changing it for every renderer that uses it.
        if (createNewMaterialInstance)
        {
            mMeshRenderer.material = mMaterial;
            mMeshRenderer.material.mainTexture = stretchBoxSprite.texture;
            mMeshRenderer.DisableShadowAndReflectionSettings();
        }
        else
        {
            mMeshRenderer.sharedMaterial = mMaterial;
            mMeshRenderer.sharedMaterial.mainTexture = stretchBoxSprite.texture;
            mMeshRenderer.DisableShadowAndReflectionSettings();
        }

        RecalculateMesh();
    }

    public void RecalculateMesh() 
    {
        var textureWidth = mStretchBoxSprite.textureRect.width;
        var textureX = mStretchBoxSprite.textureRect.xMin;
        var filesWidth = mStretchBoxSprite.texture.width;

        var textureHeight = mStretchBoxSprite.textureRect.height;
        var textureY = mStretchBoxSprite.textureRect.yMin;
        var filesHeight = mStretchBoxSprite.texture.height;

        // The outer bands are a third of mBorderSize high. Horizontally the band is scaled by the
        // sprite rect's aspect, so a sprite twice as wide as tall gets bands twice as wide.
        var borderX = mBorderSize / 3f;
        var ratio = textureWidth / textureHeight;

        var borderY = borderX * ratio;
        
        mMesh.UpdateVertexAmount(16);

        Vector3[] vertices = mMesh.vertices;
        Vector2[] uvs = mMesh.uv;
        Color[] colors = mMesh.colors;

        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                // Columns 0 and 1 sit at 0 and one band in; columns 2 and 3 sit one band in from
                // the right and at the right edge. Width 10, height 6, border 3 and a square
                // sprite give x 0, 1, 9, 10 and y 0, 1, 5, 6.
                var x = (i * borderY) + (i >= 2 ? width - (borderY * 3f) : 0f);
                var y = (j * borderX) + (j >= 2 ? height - mBorderSize : 0f);

                var index = j * 4 + i;
                vertices[index] = new Vector3(x, y, 0f);
                // UVs split the sprite rect into thirds, so each piece of the sprite maps onto one
                // piece of the mesh.
                uvs[index] = new Vector2((textureX + 0.3333f * i * textureWidth) / filesWidth, (textureY + 0.3333f * j * textureHeight) / filesHeight);
                colors[index] = mColor;
            }
        }

        int numberOfIndexes = 6 * 9;
        mMesh.UpdateTriangleAmount(numberOfIndexes);

        int[] tris = mMesh.triangles;
        int offset = 0;
        int rows = 0;

        for (int i = 0; i < numberOfIndexes; i += 6)
        {
            // Each quad uses vertices offset, offset + 4, offset + 5 and offset + 1. After three
            // quads, offset skips one more so the next row starts at that row's first vertex, for
            // example 0, 1, 2 and then 4, 5, 6.
            tris[i + 0] = 0 + offset;
            tris[i + 1] = 3 + 1 + offset;
            tris[i + 2] = 3 + 2 + offset;

            tris[i + 3] = 0 + offset;
            tris[i + 4] = 3 + 2 + offset;
            tris[i + 5] = 1 + offset;

            offset += 1;
            rows += 1;

            if (rows == 3)
            {
                offset += 1;
                rows = 0;
            }
        }

        mMesh.vertices = vertices;
        mMesh.uv = uvs;
        mMesh.colors = colors;
        mMesh.triangles = tris;
        mMesh.mesh.RecalculateBounds();
    }

    public void SetSize(float w, float h) 
	{
        width = w;
        height = h;

        RecalculateMesh();
    }

    public void SetColor(Color color)
    {
        mColor = color;

        Color[] colors = mMesh.colors;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = mColor;
        }
        mMesh.colors = colors;
    }

    public Color GetColor()
    {
        return mColor;
    }
}
