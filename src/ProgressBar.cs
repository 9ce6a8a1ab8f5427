/*
 * Draws a horizontal bar from up to three textured quads: a background at the requested size, and
 * one or two foreground quads cut to the current value. Create builds a child object under a
 * shared root and calls Init. Init stores the sprites and range, creates the meshes and renderers,
 * builds the fixed background quad once, then feeds the start value through SetValue. Each later
 * SetValue clamps the value and rebuilds only the foreground meshes, cropping both geometry and
 * UVs so the sprite is revealed rather than squashed. The meshes are created here and destroyed in
 * OnDestroy.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    /// <summary>
    /// Shared parent of every bar made through Create, so all bars sit under one object in the
    /// hierarchy.
    /// </summary>
    private static GameObject _progressbarRoot;

    protected Vector3 mPosition;
    protected Vector3 mSize;
    protected Sprite mBackgroundSprite;
    protected Mesh mBackgroundMesh;
    protected MeshRenderer mBackgroundMeshRenderer;
    protected MeshFilter mBackgroundMeshFilter;
    protected Vector3 mForegroundSizeA;
    protected Sprite mForegroundSpriteA;
    protected Mesh mForegroundMeshA;
    protected MeshRenderer mForegroundMeshRendererA;
    protected MeshFilter mForegroundMeshFilterA;
    protected Vector3 mForegroundSizeB;
    protected Sprite mForegroundSpriteB;
    protected Mesh mForegroundMeshB;
    protected MeshRenderer mForegroundMeshRendererB;
    protected MeshFilter mForegroundMeshFilterB;
    protected float mMinValue;
    protected float mMaxValue;
    /// <summary>
    /// Public so it can be read, but writing it directly does not rebuild the meshes; only SetValue
    /// does.
    /// </summary>
    public float value;
    protected bool mRightToLeft;
    /// <summary>
    /// Local offsets of the two foreground quads; B's offset is added on top of A's, so B moves
    /// along with A.
    /// </summary>
    private Vector3 mOffsetA;
    private Vector3 mOffsetB;

    public static GameObject progressbarRoot
    {
        get
        {
            // Unity's overloaded equality reports a destroyed object as null, so a destroyed root
            // is replaced on the next access.
            if (_progressbarRoot == null)
            {
                _progressbarRoot = new GameObject("_Progressbars");
            }
            return _progressbarRoot;
        }
    }

    public static ProgressBar Create(Vector3 position, Vector3 size, Sprite backgroundSprite, Sprite foregroundSprite, float minValue, float maxValue, float startValue, Material mat = null, bool rightToLeft = false, bool backToFront = false, Vector3 offset = default(Vector3))
    {
        // Single-foreground form: it passes no second sprite, so Init skips foreground B and its
        // mesh and renderer stay null.
        return Create(position, size, backgroundSprite, foregroundSprite, null, minValue, maxValue, startValue, mat, rightToLeft, backToFront, offset, Constant.Vector3.zero);
    }

    public static ProgressBar Create(Vector3 position, Vector3 size, Sprite backgroundSprite, Sprite foregroundSpriteA, Sprite foregroundSpriteB, float minValue, float maxValue, float startValue, Material mat = null, bool rightToLeft = false, bool backToFront = false, Vector3 offsetA = default(Vector3), Vector3 offsetB = default(Vector3))
    {
        // A GUID name keeps the names of bars under the shared root distinct.
        GameObject gameObject = new GameObject(System.Guid.NewGuid().ToString());
        gameObject.transform.parent = progressbarRoot.transform;
        gameObject.transform.position = position;

        ProgressBar progressbar = gameObject.AddComponent<ProgressBar>();
        progressbar.Init(position, size, backgroundSprite, foregroundSpriteA, foregroundSpriteB, minValue, maxValue, startValue, mat, rightToLeft, backToFront, offsetA, offsetB);
        return progressbar;
    }

    private void Init(Vector3 position, Vector3 size, Sprite backgroundSprite, Sprite foregroundSpriteA, Sprite foregroundSpriteB, float minValue, float maxValue, float startValue, Material mat, bool rightToLeft, bool backToFront, Vector3 offsetA, Vector3 offsetB)
    {
        mPosition = position;
        mSize = size;
        mBackgroundSprite = backgroundSprite;
        mForegroundSpriteA = foregroundSpriteA;
        mForegroundSpriteB = foregroundSpriteB;

        mMinValue = minValue;
        mMaxValue = maxValue;
        mRightToLeft = rightToLeft;

        mOffsetA = offsetA;
        mOffsetB = offsetB;

        transform.position = position;

        // backToFront flips the sign of every z step below, reversing the order of the quads along
        // z. By default the background is at +0.05, A at -0.05 and B at -0.075.
        float depthMultiplier = backToFront ? -1f : 1f;

        //Background
        mBackgroundMesh = new Mesh();
        mBackgroundMesh.name = "ProgressBarBackground";

        var background = new GameObject("Background");
        background.transform.parent = transform;
        background.transform.localPosition = new Vector3(0f, 0f, 0.05f * depthMultiplier);

        mBackgroundMeshFilter = background.AddComponent<MeshFilter>();
        mBackgroundMeshFilter.sharedMesh = mBackgroundMesh;
        mBackgroundMeshRenderer = background.AddComponent<MeshRenderer>();
        mBackgroundMeshRenderer.sharedMaterial = mat;
        mBackgroundMeshRenderer.DisableShadowAndReflectionSettings();

        //Foreground A
        mForegroundMeshA = new Mesh();
        mForegroundMeshA.name = "ProgressBarForegroundA";

        // Foreground A is scaled by its sprite's size relative to the background sprite. For
        // example, mSize.x 10 with sprite widths 1.8 and 2 gives 9. Both sprites must be non-null
        // here.
        mForegroundSizeA.x = mSize.x * (foregroundSpriteA.bounds.size.x / backgroundSprite.bounds.size.x);
        mForegroundSizeA.y = mSize.y * (foregroundSpriteA.bounds.size.y / backgroundSprite.bounds.size.y);

        var foreground = new GameObject("Foreground");
        foreground.transform.parent = transform;
        foreground.transform.localPosition = (new Vector3(0f, 0f, -0.05f * depthMultiplier)) + mOffsetA;

        mForegroundMeshFilterA = foreground.AddComponent<MeshFilter>();
        mForegroundMeshFilterA.sharedMesh = mForegroundMeshA;
        mForegroundMeshRendererA = foreground.AddComponent<MeshRenderer>();
        mForegroundMeshRendererA.sharedMaterial = mat;
        mForegroundMeshRendererA.DisableShadowAndReflectionSettings();

        //Foreground B
        if (mForegroundSpriteB != null)
        {
            mForegroundMeshB = new Mesh();
            mForegroundMeshB.name = "ProgressBarForegroundB";

            mForegroundSizeB.x = mSize.x * (foregroundSpriteB.bounds.size.x / backgroundSprite.bounds.size.x);
            mForegroundSizeB.y = mSize.y * (foregroundSpriteB.bounds.size.y / backgroundSprite.bounds.size.y);

            var foreground2 = new GameObject("Foreground_02");
            foreground2.transform.parent = transform;
            foreground2.transform.localPosition = (new Vector3(0f, 0f, -0.075f * depthMultiplier)) + mOffsetA + mOffsetB;

            mForegroundMeshFilterB = foreground2.AddComponent<MeshFilter>();
            mForegroundMeshFilterB.sharedMesh = mForegroundMeshB;
            mForegroundMeshRendererB = foreground2.AddComponent<MeshRenderer>();
            mForegroundMeshRendererB.sharedMaterial = mat;
            mForegroundMeshRendererB.DisableShadowAndReflectionSettings();
        }

        // The background quad depends only on size and sprite, so it is built once here; SetValue
        // then builds the foregrounds for the start value.
        RecalculateBackgroundMesh();
        SetValue(startValue);
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void SetValue(float newValue)
    {
        // Clamping keeps the progress fraction computed from this value within 0..1 for the
        // foreground rebuild.
        value = Mathf.Clamp(newValue, mMinValue, mMaxValue);
        RecalculateForegroundMesh();
    }

    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
        mBackgroundMeshRenderer.gameObject.layer = layer;
        mForegroundMeshRendererA.gameObject.layer = layer;

        // B's renderer exists only when a second foreground sprite was given.
        if (mForegroundMeshRendererB != null)
        {
            mForegroundMeshRendererB.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Replaces the z placement chosen in Init. The background gets no offset, while the
    /// foregrounds keep their stored offsets; foregroundB is ignored when there is no B.
    /// </summary>
    public void SetDepth(float background, float foregroundA, float foregroundB)
    {
        mBackgroundMeshRenderer.transform.localPosition = new Vector3(0f, 0f, background);
        mForegroundMeshRendererA.transform.localPosition = new Vector3(0f, 0f, foregroundA) + mOffsetA;
        if (mForegroundMeshRendererB != null)
        {
            mForegroundMeshRendererB.transform.localPosition = new Vector3(0f, 0f, foregroundB) + mOffsetA + mOffsetB;
        }
    }

    private void RecalculateBackgroundMesh()
    {
        mBackgroundMesh.Clear();

        Vector3[] vertices = new Vector3[4];
        Vector2[] uvs = new Vector2[4];
        Color[] colors = new Color[4];
        // Vertices are 0 bottom-left, 1 bottom-right, 2 top-left and 3 top-right; this list forms
        // triangles 0-2-3 and 0-3-1, which together cover the quad.
        int[] tris = new[] { 0, 2, 3, 0, 3, 1 };

        // The quad is centred on the object's origin and is mSize wide and high.
        vertices[0] = new Vector3(-(mSize.x / 2f), -(mSize.y / 2f));
        vertices[1] = new Vector3((mSize.x / 2f), -(mSize.y / 2f));
        vertices[2] = new Vector3(-(mSize.x / 2f), (mSize.y / 2f));
        vertices[3] = new Vector3((mSize.x / 2f), (mSize.y / 2f));

        // UVs are the sprite's rectangle in its texture divided by the texture's pixel size, so a
        // sprite packed in an atlas samples only its own region.
        uvs[0] = new Vector2(mBackgroundSprite.textureRect.xMin / mBackgroundSprite.texture.width, mBackgroundSprite.textureRect.yMin / mBackgroundSprite.texture.height);
        uvs[1] = new Vector2(mBackgroundSprite.textureRect.xMax / mBackgroundSprite.texture.width, mBackgroundSprite.textureRect.yMin / mBackgroundSprite.texture.height);
        uvs[2] = new Vector2(mBackgroundSprite.textureRect.xMin / mBackgroundSprite.texture.width, mBackgroundSprite.textureRect.yMax / mBackgroundSprite.texture.height);
        uvs[3] = new Vector2(mBackgroundSprite.textureRect.xMax / mBackgroundSprite.texture.width, mBackgroundSprite.textureRect.yMax / mBackgroundSprite.texture.height);

        colors[0] = Constant.Color.white;
        colors[1] = Constant.Color.white;
        colors[2] = Constant.Color.white;
        colors[3] = Constant.Color.white;

        mBackgroundMesh.vertices = vertices;
        mBackgroundMesh.uv = uvs;
        mBackgroundMesh.triangles = tris;
        mBackgroundMesh.colors = colors;
    }

    private void RecalculateForegroundMesh()
    {
        mForegroundMeshA.Clear();

        // Maps value to a fraction of the range: min 0, max 100 and value 25 give 0.25.
        var progress = (value - mMinValue) / (mMaxValue - mMinValue);

        var verticesA = GetForegroundVertices(mForegroundSizeA, progress);
        var uvsA = GetForegroundUvs(mForegroundSpriteA, progress);

        var colorsA = new Color[]{
			Constant.Color.white, Constant.Color.white, Constant.Color.white, Constant.Color.white
		};

        var trisA = new[] { 0, 2, 3, 0, 3, 1 };

        mForegroundMeshA.vertices = verticesA;
        mForegroundMeshA.uv = uvsA;
        mForegroundMeshA.triangles = trisA;
        mForegroundMeshA.colors = colorsA;


        if (mForegroundMeshB != null && mForegroundSpriteB != null)
        {
            // spriteProgress is the fraction of A's width that B lacks, and the progress is
            // remapped so B starts filling later and finishes earlier. With B at 0.8 of A's width,
            // spriteProgress is 0.2. Progress 0.5 gives (0.5 - 0.1) / 0.8 - 0.1 = 0.4, progress
            // 0.1 gives -0.1 clamped to 0, and progress 1 gives 1.025 clamped to 1.
            var spriteProgress = 1f - mForegroundSpriteB.bounds.size.x / mForegroundSpriteA.bounds.size.x;
            progress = Mathf.Clamp01((progress - spriteProgress * 0.5f) / (1f - spriteProgress) - spriteProgress * 0.5f);

            var verticesB = GetForegroundVertices(mForegroundSizeB, progress);
            var uvsB = GetForegroundUvs(mForegroundSpriteB, progress);

            var colorsB = new Color[]{
				Constant.Color.white, Constant.Color.white, Constant.Color.white, Constant.Color.white
			};

            var trisB = new[] { 0, 2, 3, 0, 3, 1 };

            mForegroundMeshB.vertices = verticesB;
            mForegroundMeshB.uv = uvsB;
            mForegroundMeshB.triangles = trisB;
            mForegroundMeshB.colors = colorsB;
        }
    }

    private Vector3[] GetForegroundVertices(Vector3 size, float progress)
    {
        Vector3[] vertices = new Vector3[4];

        // Right-to-left keeps the right edge fixed and moves the left edge in. With width 10 and
        // progress 0.25, the left x is -5 + 7.5 = 2.5, while the right stays at 5.
        if (mRightToLeft)
        {
            vertices[0] = new Vector3(-(size.x / 2f) + size.x * (1f - progress), -(size.y / 2f));
            vertices[2] = new Vector3(-(size.x / 2f) + size.x * (1f - progress), (size.y / 2f));
            vertices[1] = new Vector3((size.x / 2f), -(size.y / 2f));
            vertices[3] = new Vector3((size.x / 2f), (size.y / 2f));
        }
        else
        {
            // Left-to-right keeps the left edge at -size.x / 2 and moves the right edge to -size.x
            // / 2 + size.x * progress.
            vertices[0] = new Vector3(-(size.x / 2f), -(size.y / 2f));
            vertices[2] = new Vector3(-(size.x / 2f), (size.y / 2f));
            vertices[1] = new Vector3(-(size.x / 2f) + size.x * progress, -(size.y / 2f));
            vertices[3] = new Vector3(-(size.x / 2f) + size.x * progress, (size.y / 2f));
        }

        return vertices;
    }

    private Vector2[] GetForegroundUvs(Sprite sprite, float progress)
    {
        Vector2[] uvs = new Vector2[4];

        if (mRightToLeft)
        {
            // The UV cut follows the same fraction as the vertices, so the visible part of the
            // sprite is cropped at the edge rather than stretched. Here the left UV moves right by
            // (1 - progress) of the sprite's texture width.
            var inverted = sprite.textureRect.xMin + sprite.textureRect.width * (1f - progress);
            uvs[0] = new Vector2(inverted / sprite.texture.width, sprite.textureRect.yMin / sprite.texture.height);
            uvs[2] = new Vector2(inverted / sprite.texture.width, sprite.textureRect.yMax / sprite.texture.height);
            uvs[1] = new Vector2(sprite.textureRect.xMax / sprite.texture.width, sprite.textureRect.yMin / sprite.texture.height);
            uvs[3] = new Vector2(sprite.textureRect.xMax / sprite.texture.width, sprite.textureRect.yMax / sprite.texture.height);
        }
        else
        {
            // Left-to-right cut: the right UV moves from xMin by progress times the sprite's
            // texture width. For example, a 100 pixel wide sprite at progress 0.25 ends 25 pixels
            // in.
            var progressed = sprite.textureRect.xMin + sprite.textureRect.width * progress;
            uvs[0] = new Vector2(sprite.textureRect.xMin / sprite.texture.width, sprite.textureRect.yMin / sprite.texture.height);
            uvs[2] = new Vector2(sprite.textureRect.xMin / sprite.texture.width, sprite.textureRect.yMax / sprite.texture.height);
            uvs[1] = new Vector2(progressed / sprite.texture.width, sprite.textureRect.yMin / sprite.texture.height);
            uvs[3] = new Vector2(progressed / sprite.texture.width, sprite.textureRect.yMax / sprite.texture.height);
        }

        return uvs;
    }

    public Vector3 GetSize()
    {
        return mSize;
    }

    void OnDestroy()
    {
        // The meshes were created with new Mesh in Init rather than loaded as assets, so they are
        // destroyed explicitly; B may be null when there was no second sprite.
        if (mBackgroundMesh != null) Destroy(mBackgroundMesh);
        if (mForegroundMeshA != null) Destroy(mForegroundMeshA);
        if (mForegroundMeshB != null) Destroy(mForegroundMeshB);
        Destroy(gameObject);
    }
}
