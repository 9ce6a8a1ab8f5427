using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public class MeshGenerator : MonoBehaviour 
{
	public struct UvData 
	{
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;
		
		public UvData(float _minX = 0.0f, float _maxX = 1.0f, float _minY = 0.0f, float _maxY = 1.0f)
		{
			minX = _minX;
			maxX = _maxX;
			minY = _minY;
			maxY = _maxY;
		}
		
		public override string ToString()
        {
            return string.Format("X => ({0:0.00}|{1:0.00}) / Y => ({2:0.00}|{3:0.00})", minX, maxX, minY, maxY);
        }
	}

	public Material shadowMaterial;

	// mesh type, defines whether rectangular mesh or trapezoid mesh is used
	public enum MeshType
	{
		RECTANGLE,
		TRAPEZOID
	}
	
	public MeshType meshType;
    public Vector2 shadowSize = Constant.Vector2.one;
	public Vector2 shadowAnchor = new Vector2(0.5f, 0.5f);
	public float heightOffset = 0.05f; // offset of shadow from the parent object

	protected WorldGenerator mWorldGen;
    protected GameObject mShadow;
	protected bool mFlipped = false;
	protected CachedMesh mCachedMesh;
	private WorldGenerator.VertexData mPreviousVertexData;
	protected bool mIsInitialized;
	public struct FadingInfo { public bool fadeIn; public bool destroyAfterFadeout; public float duration; }
	protected float mLastDist = float.PositiveInfinity;
	// default size of the shadow
	protected Vector2 mDefaultSize = Constant.Vector2.zero;
	// flag to tell whether the shadow is dirty or not
	protected bool mDirty = true;
	// shadow attachment on the surface
	protected Vector3 mAnchorOffset = Constant.Vector3.zero;

	// Awake so it is called before refresh call
	void Awake()
	{
		mDefaultSize = this.shadowSize;
	}

	void Start()
	{
		InitializeObject();
	}

	protected void InitializeObject()
	{
		if(!mIsInitialized)
		{
			mIsInitialized = true;
			
			Init();
		}
	}

	/*
	 * mesh generator init
	 */
	protected virtual void Init()
	{
		mWorldGen = GlobalGameObjects.WorldGenerator;
		
		// cached data
		mPreviousVertexData = new WorldGenerator.VertexData();
		
		// cached mesh
		if(mCachedMesh == null)
			mCachedMesh = new CachedMesh(name + "_(" + gameObject.GetInstanceID() + ")");
	}

	/*
	 * attempt to update mesh
	 * 
	 * @returns true if mesh update was successful, else false
	 */
	protected virtual bool GenerateAlignedMesh(Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null)
	{
		InitializeObject();
		
		if(!vertexColor.HasValue)
			vertexColor = Constant.Color.white;
		
		Vector3 [] verts;
		bool success = false;
		
		// get vertex data
		Rect worldBounds = new Rect(position.x - (meshSize.x * this.shadowAnchor.x), position.z - (meshSize.y * this.shadowAnchor.y), meshSize.x, meshSize.y);
		verts = mCachedMesh.vertices;
		
		// check if we changed the assigned tiles, otherwise leave the mesh as is
		WorldGenerator.VertexData data = mWorldGen.GetVertexDataInRect(worldBounds, this.shadowAnchor);
		// The mesh is rebuilt only when the covered tile data changes. Areas with fewer than two
		// rows or columns of vertices keep the old mesh.
		if(data != mPreviousVertexData && data.vertsPerColumn > 0 && data.vertsPerRow > 1 && (data.numVertices / data.vertsPerRow) > 1)
        {
            mPreviousVertexData = data;
			
            mCachedMesh.UpdateVertexAmount(data.numVertices);
            verts = mWorldGen.GetVerticesInRect(worldBounds, this.shadowAnchor, data, mCachedMesh.vertices);
            
            // if there actually was a vertex retrieval
            if(verts != null) 
            {
				success = true;

				// calculate triangles
                int vertsPerRowm1 = data.vertsPerRow-1;
                // The row count is derived from numVertices. The indices below step through
                // vertsPerColumn as the stride, because the vertices run column after column.
                int vertsPerColm1 = (data.numVertices / data.vertsPerRow) - 1;
                int heightVertices = (data.numVertices / data.vertsPerRow);
				int vertsPerColumn = (data.numVertices / data.vertsPerRow);


                // ensure that no arith error occurs because of small meshes
                if(vertsPerRowm1 <= 0 || heightVertices <= 0 || vertsPerColm1 <= 0)
					return false;

                int indicesLength = Mathf.Max(vertsPerRowm1 * vertsPerColm1 * 6, 0);
                mCachedMesh.UpdateTriangleAmount(indicesLength);
            
                int [] indices = mCachedMesh.triangles;
                // u -> right vector, v -> top vector
                int u = 0;
                int v = 0;
                // Each quad takes 6 indices as two triangles. At the end of a row u skips one
                // extra vertex, because the last vertex of a row starts no quad. For example, a
                // 3×3 grid gives 4 quads and 24 indices.
                for(int i = 0; i < indicesLength; i += 6)
                {
                    indices[i + 0] = u;
                    indices[i + 1] = u + 1;
                    indices[i + 2] = u + 1 + vertsPerColumn;

                    indices[i + 3] = u;
                    indices[i + 4] = u + vertsPerColumn + 1;
                    indices[i + 5] = u + vertsPerColumn;

                    ++u;
                    ++v;
                    if(v == vertsPerColm1)
                    {
                        ++u;
                        v = 0;
                    }
                }
				// The cached index buffer may be larger than needed. The spare tail is filled with
				// 0 to make degenerate triangles that draw nothing.
				for(int i = indicesLength; i < indices.Length; ++i)
				{
					indices[i] = 0;
				}
                
				mCachedMesh.vertices = verts;
				mCachedMesh.triangles = indices;
				mCachedMesh.mesh.RecalculateBounds();
            }
            else
            {
                Debug.Log("dis be broken?");
            }
        }

        // update uvs and colors, if wanted
		if(generateUvs && verts != null)
        	UpdateUVs(position, meshSize, verts, vertexColor);

		return success;
	}

	/*
	 * generate uv and colors
	 */
	protected virtual void UpdateUVs(Vector3 position, Vector2 meshSize, Vector3 [] verts, Color? vertexColor)
	{
		// fill shadow mesh with uvs
		Vector2[] uvs = mCachedMesh.uv;
		Color[] colors = mCachedMesh.colors;
		// offset is the object's drift from the anchor in units of shadow size. It slides the UVs
		// so the texture follows the object across a mesh that has not been rebuilt.
		Vector2 offset = new Vector2((position.x - mAnchorOffset.x) / this.shadowSize.x, (position.z - mAnchorOffset.z) / this.shadowSize.y);
		float sizeOffsetX = this.shadowSize.x * (this.shadowAnchor.x - offset.x);
		float sizeOffsetY = this.shadowSize.y * (this.shadowAnchor.y - offset.y);
		Color desiredColor = vertexColor.Value;
		
		for(int i = 0; i < verts.Length; i++)
		{
			// set vertex color
			colors[i] = desiredColor;

			float perX = (verts[i].x + sizeOffsetX) / meshSize.x;
			float perY = (verts[i].z + sizeOffsetY) / meshSize.y;
			float uvx = perX;
			float uvy = perY;
				
			// set uv
			uvs[i] = new Vector2(uvx, uvy);
						
		}
		mCachedMesh.uv = uvs;
		mCachedMesh.colors = colors;
	}

	public void OnDestroy()
	{
		Destroy(mShadow);
	}
	
	public void SetFlipped(bool flip)
	{
		// The mesh is marked dirty only when the flip state actually changes.
		mDirty |= mFlipped != flip;
		
		mFlipped = flip;
	}

	public bool IsFlipped()
	{
		return mFlipped;
	}

    public virtual void SetEnabled(bool val)
    {
		if(mShadow != null)
        	mShadow.SetActive(val);
    }
	
	/*
	 * enumeration for the fading modes of the shadow
	 */
	protected virtual IEnumerator FadeShadow(FadingInfo info)
	{
		bool fadeIn = info.fadeIn;	
		float timePassed = 0.0f;

		if(fadeIn)
		{
			mShadow.SetActive(true);
		}

		// With a duration of 0 or less, the loop runs once or not at all, and the size jumps
		// straight to its end value.
		while (timePassed <= info.duration)
		{
			yield return new WaitForEndOfFrame();

            timePassed += Time.deltaTime;

            float percentage = Mathf.Clamp01(timePassed / info.duration);
            // The fade scales the size from mDefaultSize, set in Awake, instead of changing alpha.
            // At 40% of a fade-out the size is 0.6 × the default.
            this.shadowSize = new Vector2((info.fadeIn ? mDefaultSize.x * percentage : mDefaultSize.x * (1.0f - percentage)), (info.fadeIn ? mDefaultSize.y * percentage : mDefaultSize.y * (1.0f - percentage)));
			mDirty = true;
		}

        mShadow.transform.localScale = Constant.Vector3.one;

		if(!fadeIn)
        {
			// When destroyAfterFadeout is set, OnDestroy also destroys mShadow.
			if(info.destroyAfterFadeout)
				Destroy(this.gameObject);
			else
				mShadow.SetActive(false);
        }
		yield break;
	}

	public void SetDirty()
	{
		mDirty = true;
	}

	public Vector2 GetDefaultSize()
	{
		return mDefaultSize;
	}

	void OnDrawGizmosSelected()
    {
		Vector3 pos = Constant.Vector3.zero;
        pos.x = transform.position.x - this.shadowSize.x * (this.shadowAnchor.x - 0.5f);
        pos.y = transform.position.y;
        pos.z = transform.position.z - this.shadowSize.y * (this.shadowAnchor.y - 0.5f);
        Vector3 size = new Vector3(this.shadowSize.x, 0.5f, this.shadowSize.y);
        Gizmos.color = new Color(0f, 0f, 0f, 0.25f);
        Gizmos.DrawCube(pos, size);
        Gizmos.color = Constant.Color.black;
        Gizmos.DrawWireCube(pos, size);
    }
}
