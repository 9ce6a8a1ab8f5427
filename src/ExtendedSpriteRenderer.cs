/*
 * Draws a sprite through a MeshRenderer and MeshFilter with a custom material, building its own
 * mesh so per-vertex colour and an extra data value reach the shader. Setting Sprite, Color,
 * Material or Data rebuilds the mesh through UpdateMesh. SortingOrder and SortingLayer only push
 * their values to the renderer. The mesh is also rebuilt in Awake, which runs in edit mode too,
 * and whenever the application regains focus.
 */
using UnityEngine;
using galrerel;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class ExtendedSpriteRenderer : MonoBehaviour
{
    #region Serialize
    [SerializeField]
    private Color       color           = Constant.Color.white;
    [SerializeField]
    private Sprite      sprite          = null;
    [SerializeField]
    private Material    material        = null;
    /// <summary>
    /// sortingOrder and sortingLayer reach the renderer only through their property setters; Awake
    /// does not apply them.
    /// </summary>
    [SerializeField]
    private int         sortingOrder    = 0;
    [SerializeField]
    private int         sortingLayer    = 0;
    public Transform referenceTransform = null;
    /// <summary>
    /// Only x and y go into the mesh, written as the uv2 of every vertex.
    /// </summary>
    [SerializeField]
    private Vector4     data            = new Vector4();
    #endregion

    public ModuleType moduleType = ModuleType.kModuleNone;

    public enum ModuleType
    {
        kModuleNone = 0,
        kModuleClipping
    }

    private CachedMesh mMesh = null;


    public Sprite Sprite
    {
        get
        {
            return sprite;
        }
        set
        {
            sprite = value;
            UpdateMesh();
        }
    }

    public Color Color
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
            UpdateMesh();
        }
    }

    public Material Material
    {
        get
        {
            return material;
        }
        set
        {
            material = value;
            UpdateMesh();
        }
    }

    public int SortingOrder
    {
        get
        {
            return sortingOrder;
        }
        set
        {
            sortingOrder = value;
            UpdateMeshRendererData();
        }
    }

    public int SortingLayer
    {
        get
        {
            return sortingLayer;
        }
        set
        {
            sortingLayer = value;
            UpdateMeshRendererData();
        }
    }

    public Vector4 Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
            UpdateMesh();
        }
    }

    void Awake()
    {
        UpdateMesh();
    }

    public Transform GetReferenceTransform()
    {
        if (referenceTransform != null)
        {
            return referenceTransform;
        }
        else
        {
            return transform;
        }
    }

    /// <summary>
    /// Copies the sprite's vertices (with z set to 0), UVs and triangles into the reused
    /// CachedMesh, and fills every uv2 with data.xy and every colour with color. With no sprite the
    /// mesh is left as it was, but any mesh already built is still assigned to the filter.
    /// </summary>
    private void UpdateMesh()
    {
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
        MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();

        if (sprite != null)
        {

            if (mMesh == null)
            {
                mMesh = new CachedMesh("SpriteMesh");
            }
            // The counts come from the sprite, so the copy loops below line up index by index with
            // sprite.vertices and sprite.triangles.
            mMesh.UpdateVertexAmount(sprite.vertices.Length);
            mMesh.UpdateTriangleAmount(sprite.triangles.Length);

            Vector3[] vertices = mMesh.vertices;
            for (int i = 0; i < vertices.Length; ++i)
            {
                vertices[i] = new Vector3(sprite.vertices[i].x, sprite.vertices[i].y, 0);
            }

            Vector2[] uv = mMesh.uv;
            for (int i = 0; i < uv.Length; ++i)
            {
                uv[i] = new Vector2(sprite.uv[i].x, sprite.uv[i].y);
            }

            Vector2[] uv2 = mMesh.uv2;
            for (int i = 0; i < uv2.Length; ++i)
            {
                uv2[i] = new Vector2(data.x, data.y);
            }

            Color[] colors = mMesh.colors;
            for (int i = 0; i < colors.Length; ++i)
            {
                colors[i] = color;
            }

            int[] triangles = mMesh.triangles;

            for (int i = 0; i < triangles.Length; ++i)
            {
                triangles[i] = sprite.triangles[i];
            }

            mMesh.vertices = vertices;
            mMesh.uv = uv;
            mMesh.uv2 = uv2;
            mMesh.colors = colors;
            mMesh.triangles = triangles;

            mMesh.mesh.RecalculateBounds();
            // HideAndDontSave keeps the generated mesh out of saved scenes and out of the
            // hierarchy.
            mMesh.mesh.hideFlags = HideFlags.HideAndDontSave;


            if (material != null)
            {
                // This writes into the material itself, so every renderer sharing it shows the
                // texture of the sprite set most recently.
                material.mainTexture = sprite.texture;
            }

            if (renderer != null)
            {
                renderer.sharedMaterial = material;
            }
        }

        if (filter != null && mMesh != null)
        {
            filter.sharedMesh = mMesh.mesh;
        }
    }
    private void UpdateMeshRendererData()
    {
        MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
        renderer.sortingLayerID = sortingLayer;
        renderer.sortingOrder = sortingOrder;
    }

    public CachedMesh GetMesh()
    {
        return mMesh;
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            UpdateMesh();
        }
    }
}
