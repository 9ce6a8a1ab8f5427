// Stand-in for UnityEngine (engine stub): rendering types as data holders (Shader, Material, Texture, Sprite, Mesh, renderers, Font); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}

	public enum ReflectionProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		BlendProbesAndSkybox = 2,
		Simple = 3
	}

	public enum LightProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		UseProxyVolume = 2
	}
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public partial class Shader : Object
	{
		static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();
		static readonly List<string> sPropertyNames = new List<string>();
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<int, float> sGlobalFloats = new Dictionary<int, float>();
		static readonly Dictionary<int, Vector4> sGlobalVectors = new Dictionary<int, Vector4>();
		static readonly Dictionary<int, Texture> sGlobalTextures = new Dictionary<int, Texture>();

		public int renderQueue = 2000;

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader shader;
			// Any name gives a shader, made on first request. Unity's Shader.Find returns null for
			// a name that no shader has.
			if (!sShaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				sShaders[name] = shader;
			}
			return shader;
		}

		/// <summary>A stable id per property name, as in the engine.</summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!sPropertyIds.TryGetValue(name, out id))
			{
				id = sPropertyNames.Count + 1;
				sPropertyIds[name] = id;
				sPropertyNames.Add(name);
			}
			return id;
		}

		internal static string PropertyName(int id)
		{
			return id > 0 && id <= sPropertyNames.Count ? sPropertyNames[id - 1] : null;
		}

		public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
		public static void SetGlobalFloat(int nameID, float value) { sGlobalFloats[nameID] = value; }
		public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }
		public static float GetGlobalFloat(int nameID)
		{
			float v;
			return sGlobalFloats.TryGetValue(nameID, out v) ? v : 0f;
		}

		public static void SetGlobalVector(string name, Vector4 value) { sGlobalVectors[PropertyToID(name)] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { sGlobalVectors[nameID] = value; }
		public static void SetGlobalColor(string name, Color value) { sGlobalVectors[PropertyToID(name)] = new Vector4(value.r, value.g, value.b, value.a); }
		public static void SetGlobalColor(int nameID, Color value) { sGlobalVectors[nameID] = new Vector4(value.r, value.g, value.b, value.a); }
		public static void SetGlobalTexture(string name, Texture value) { sGlobalTextures[PropertyToID(name)] = value; }
		public static void SetGlobalTexture(int nameID, Texture value) { sGlobalTextures[nameID] = value; }
	}

	/// <summary>A material: its shader and property values, kept as data.</summary>
	public partial class Material : Object
	{
		static readonly int kColor = Shader.PropertyToID("_Color");
		static readonly int kMainTex = Shader.PropertyToID("_MainTex");

		Dictionary<int, Color> mColors = new Dictionary<int, Color>();
		Dictionary<int, float> mFloats = new Dictionary<int, float>();
		Dictionary<int, Vector4> mVectors = new Dictionary<int, Vector4>();
		Dictionary<int, Texture> mTextures = new Dictionary<int, Texture>();
		Dictionary<int, Vector2> mTextureOffsets = new Dictionary<int, Vector2>();
		Dictionary<int, Vector2> mTextureScales = new Dictionary<int, Vector2>();
		Dictionary<int, Matrix4x4> mMatrices = new Dictionary<int, Matrix4x4>();
		HashSet<string> mKeywords = new HashSet<string>();
		Shader mShader;
		int mRenderQueue = -1;

		/// <summary>The renderer that made this material its own copy (Renderer.material).</summary>
		internal Renderer mOwner;

		public Material(Shader shader)
		{
			mShader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyFrom(source);
		}

		void CopyFrom(Material source)
		{
			mShader = source.mShader;
			mRenderQueue = source.mRenderQueue;
			mColors = new Dictionary<int, Color>(source.mColors);
			mFloats = new Dictionary<int, float>(source.mFloats);
			mVectors = new Dictionary<int, Vector4>(source.mVectors);
			mTextures = new Dictionary<int, Texture>(source.mTextures);
			mTextureOffsets = new Dictionary<int, Vector2>(source.mTextureOffsets);
			mTextureScales = new Dictionary<int, Vector2>(source.mTextureScales);
			mMatrices = new Dictionary<int, Matrix4x4>(source.mMatrices);
			mKeywords = new HashSet<string>(source.mKeywords);
		}

		protected internal override Object CloneObject()
		{
			Material copy = (Material)base.CloneObject();
			copy.CopyFrom(this);
			copy.mOwner = null;
			return copy;
		}

		public Shader shader
		{
			get { return mShader; }
			set { mShader = value; }
		}

		public int renderQueue
		{
			get { return mRenderQueue >= 0 ? mRenderQueue : (mShader != null ? mShader.renderQueue : 2000); }
			set { mRenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor(kColor); }
			set { SetColor(kColor, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(kMainTex); }
			set { SetTexture(kMainTex, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(kMainTex); }
			set { SetTextureOffset(kMainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(kMainTex); }
			set { SetTextureScale(kMainTex, value); }
		}

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
		public bool HasProperty(int nameID)
		{
			// This is true only for properties set on this material, not counting texture offsets
			// and scales. Unity answers from the shader's declared properties, so there a property
			// the shader lacks is false even after it is set.
			return mColors.ContainsKey(nameID) || mFloats.ContainsKey(nameID) || mVectors.ContainsKey(nameID) || mTextures.ContainsKey(nameID) || mMatrices.ContainsKey(nameID);
		}

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { mColors[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		/// <summary>A colour never set reads white (the shaders' default tint).</summary>
		public Color GetColor(int nameID)
		{
			Color c;
			return mColors.TryGetValue(nameID, out c) ? c : Color.white;
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { mFloats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID)
		{
			float v;
			return mFloats.TryGetValue(nameID, out v) ? v : 0f;
		}

		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public int GetInt(int nameID) { return (int)GetFloat(nameID); }

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { mVectors[nameID] = value; }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID)
		{
			Vector4 v;
			return mVectors.TryGetValue(nameID, out v) ? v : Vector4.zero;
		}

		public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
		public void SetMatrix(int nameID, Matrix4x4 value) { mMatrices[nameID] = value; }
		public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }
		public Matrix4x4 GetMatrix(int nameID)
		{
			Matrix4x4 m;
			return mMatrices.TryGetValue(nameID, out m) ? m : Matrix4x4.identity;
		}

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { mTextures[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID)
		{
			Texture t;
			return mTextures.TryGetValue(nameID, out t) ? t : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { mTextureOffsets[Shader.PropertyToID(name)] = value; }
		public void SetTextureOffset(int nameID, Vector2 value) { mTextureOffsets[nameID] = value; }
		public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
		public Vector2 GetTextureOffset(int nameID)
		{
			Vector2 v;
			return mTextureOffsets.TryGetValue(nameID, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string name, Vector2 value) { mTextureScales[Shader.PropertyToID(name)] = value; }
		public void SetTextureScale(int nameID, Vector2 value) { mTextureScales[nameID] = value; }
		public Vector2 GetTextureScale(string name) { return GetTextureScale(Shader.PropertyToID(name)); }
		public Vector2 GetTextureScale(int nameID)
		{
			Vector2 v;
			return mTextureScales.TryGetValue(nameID, out v) ? v : Vector2.one;
		}

	}

	public partial class Texture : Object
	{
		protected int mWidth;
		protected int mHeight;

		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}

	/// <summary>A texture of a given size; its pixels are blank (nothing is drawn).</summary>
	public partial class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;

		public Texture2D(int width, int height)
		{
			mWidth = width;
			mHeight = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
			format = textureFormat;
		}
	}

	public enum SpritePackingMode
	{
		Tight = 0,
		Rectangle = 1
	}

	/// <summary>A rectangle of a texture with its pivot; one quad of geometry.</summary>
	public partial class Sprite : Object
	{
		Texture2D mTexture;
		Rect mRect;
		Vector2 mPivot;
		float mPixelsPerUnit = 100f;
		Vector4 mBorder;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>pivot is given relative to the rect (0..1), as in the engine.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.mTexture = texture;
			sprite.mRect = rect;
			sprite.mPivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.mPixelsPerUnit = pixelsPerUnit;
			sprite.name = texture != null ? texture.name : string.Empty;
			return sprite;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			// The extrude and meshType arguments are ignored, and the sprite stays one quad.
			// Unity's default Tight mesh follows the opaque outline of the texture instead.
			Sprite sprite = Create(texture, rect, pivot, pixelsPerUnit);
			sprite.mBorder = border;
			return sprite;
		}

		public Texture2D texture { get { return mTexture; } }
		public Rect rect { get { return mRect; } }
		/// <summary>
		/// A sprite is never packed into an atlas here, so textureRect always equals rect and the
		/// offset is zero. In Unity, a packed sprite's textureRect lies in the atlas.
		/// </summary>
		public Rect textureRect { get { return mRect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		/// <summary>Pivot in pixels from the rect's lower left corner.</summary>
		public Vector2 pivot { get { return mPivot; } }
		public float pixelsPerUnit { get { return mPixelsPerUnit; } }
		public Vector4 border { get { return mBorder; } }
		public bool packed { get { return false; } }
		public SpritePackingMode packingMode { get { return SpritePackingMode.Rectangle; } }

		/// <summary>Local bounds in world units around the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(mRect.width, mRect.height) / mPixelsPerUnit;
				Vector2 center = (new Vector2(mRect.width, mRect.height) * 0.5f - mPivot) / mPixelsPerUnit;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>The quad's corners in local units: lower left, lower right, upper left, upper right.</summary>
		public Vector2[] vertices
		{
			get
			{
				float x0 = -mPivot.x / mPixelsPerUnit;
				float y0 = -mPivot.y / mPixelsPerUnit;
				float x1 = (mRect.width - mPivot.x) / mPixelsPerUnit;
				float y1 = (mRect.height - mPivot.y) / mPixelsPerUnit;
				return new Vector2[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x0, y1), new Vector2(x1, y1) };
			}
		}

		public ushort[] triangles { get { return new ushort[] { 0, 2, 1, 2, 3, 1 }; } }

		/// <summary>Texture coordinates of the quad's corners.</summary>
		public Vector2[] uv
		{
			get
			{
				float w = mTexture != null && mTexture.width > 0 ? mTexture.width : Mathf.Max(1f, mRect.width);
				float h = mTexture != null && mTexture.height > 0 ? mTexture.height : Mathf.Max(1f, mRect.height);
				float u0 = mRect.xMin / w;
				float v0 = mRect.yMin / h;
				float u1 = mRect.xMax / w;
				float v1 = mRect.yMax / h;
				return new Vector2[] { new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u0, v1), new Vector2(u1, v1) };
			}
		}

		/// <summary>A blank sprite of the given size in pixels (placeholder art).</summary>
		internal static Sprite CreatePlaceholder(string name, int width, int height)
		{
			Texture2D tex = new Texture2D(width, height);
			tex.name = name;
			Sprite sprite = Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
			sprite.name = name;
			return sprite;
		}
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	/// <summary>Mesh data: vertices, triangles, uvs, colours and normals, with bounds computed from them.</summary>
	public partial class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		int[] mTriangles = new int[0];
		Vector2[] mUv = new Vector2[0];
		Vector2[] mUv2 = new Vector2[0];
		Color[] mColors = new Color[0];
		Vector3[] mNormals = new Vector3[0];
		Vector4[] mTangents = new Vector4[0];
		Bounds mBounds;
		bool mDynamic;

		/// <summary>The MeshFilter that made this mesh its own copy (MeshFilter.mesh).</summary>
		internal MeshFilter mOwner;

		public Mesh()
		{
			name = string.Empty;
		}

		protected internal override Object CloneObject()
		{
			Mesh copy = (Mesh)base.CloneObject();
			copy.mVertices = (Vector3[])mVertices.Clone();
			copy.mTriangles = (int[])mTriangles.Clone();
			copy.mUv = (Vector2[])mUv.Clone();
			copy.mUv2 = (Vector2[])mUv2.Clone();
			copy.mColors = (Color[])mColors.Clone();
			copy.mNormals = (Vector3[])mNormals.Clone();
			copy.mTangents = (Vector4[])mTangents.Clone();
			copy.mOwner = null;
			return copy;
		}

		// Getters hand out copies, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set
			{
				mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return mVertices.Length; } }

		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			// Indices are not checked against the vertex count. Unity rejects a triangle array
			// whose indices run past the vertices.
			set { mTriangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])mUv.Clone(); }
			set { mUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])mUv2.Clone(); }
			set { mUv2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])mColors.Clone(); }
			set { mColors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[mColors.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = mColors[i];
				return result;
			}
			set
			{
				mColors = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < mColors.Length; i++)
					mColors[i] = value[i];
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])mNormals.Clone(); }
			set { mNormals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])mTangents.Clone(); }
			set { mTangents = value == null ? new Vector4[0] : (Vector4[])value.Clone(); }
		}

		public Bounds bounds
		{
			get { return mBounds; }
			set { mBounds = value; }
		}

		public bool isDynamic { get { return mDynamic; } }

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			mVertices = new Vector3[0];
			mTriangles = new int[0];
			mUv = new Vector2[0];
			mUv2 = new Vector2[0];
			mColors = new Color[0];
			mNormals = new Vector3[0];
			mTangents = new Vector4[0];
			mBounds = new Bounds();
		}

		/// <summary>Marks the mesh as often changed (a hint for the engine's buffers).</summary>
		public void MarkDynamic()
		{
			mDynamic = true;
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				mBounds = new Bounds();
				return;
			}
			Vector3 min = mVertices[0];
			Vector3 max = mVertices[0];
			for (int i = 1; i < mVertices.Length; i++)
			{
				min = Vector3.Min(min, mVertices[i]);
				max = Vector3.Max(max, mVertices[i]);
			}
			mBounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>Vertex normals as the normalised sum of the face normals around each vertex.</summary>
		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				int a = mTriangles[i];
				int b = mTriangles[i + 1];
				int c = mTriangles[i + 2];
				if (a >= normals.Length || b >= normals.Length || c >= normals.Length)
					continue;
				Vector3 n = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				normals[a] += n;
				normals[b] += n;
				normals[c] += n;
			}
			for (int i = 0; i < normals.Length; i++)
				normals[i] = normals[i].normalized;
			mNormals = normals;
		}

		/// <summary>
		/// Puts the given meshes into this one (moved by their matrices when useMatrices). Channels that only some
		/// meshes have are filled with defaults for the others. One submesh is kept.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<Vector2> uv2 = new List<Vector2>();
			List<Color> colors = new List<Color>();
			List<int> triangles = new List<int>();
			bool anyNormals = false, anyUv = false, anyUv2 = false, anyColors = false;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				anyNormals |= ci.mesh.mNormals.Length > 0;
				anyUv |= ci.mesh.mUv.Length > 0;
				anyUv2 |= ci.mesh.mUv2.Length > 0;
				anyColors |= ci.mesh.mColors.Length > 0;
			}
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int offset = vertices.Count;
				int n = m.mVertices.Length;
				for (int i = 0; i < n; i++)
				{
					vertices.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.mVertices[i]) : m.mVertices[i]);
					if (anyNormals)
					{
						Vector3 normal = i < m.mNormals.Length ? m.mNormals[i] : Vector3.zero;
						normals.Add(useMatrices ? ci.transform.MultiplyVector(normal).normalized : normal);
					}
					if (anyUv)
						uv.Add(i < m.mUv.Length ? m.mUv[i] : Vector2.zero);
					if (anyUv2)
						uv2.Add(i < m.mUv2.Length ? m.mUv2[i] : Vector2.zero);
					if (anyColors)
						colors.Add(i < m.mColors.Length ? m.mColors[i] : Color.white);
				}
				// subMeshIndex is not read, so every triangle of the mesh is taken, where Unity
				// takes only the named submesh. mergeSubMeshes is ignored too, so the result
				// always has one submesh.
				foreach (int index in m.mTriangles)
					triangles.Add(index + offset);
			}
			mVertices = vertices.ToArray();
			mNormals = normals.ToArray();
			mUv = uv.ToArray();
			mUv2 = uv2.ToArray();
			mColors = colors.ToArray();
			// Tangents are dropped here, whereas Unity combines them with the other vertex
			// channels.
			mTangents = new Vector4[0];
			mTriangles = triangles.ToArray();
			RecalculateBounds();
		}
	}

	public partial struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public sealed partial class GameObject
	{
		/// <summary>An object with the primitive's mesh, a MeshRenderer with a default material and a collider (Quad, Plane, Cube).</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			Mesh mesh = new Mesh();
			mesh.name = type.ToString();
			switch (type)
			{
				case PrimitiveType.Quad:
					mesh.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
					mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
					mesh.triangles = new int[] { 0, 3, 1, 3, 0, 2 };
					break;
				case PrimitiveType.Plane:
					// Four corners make the 10 by 10 plane. Unity's plane is a grid of 121
					// vertices over the same area.
					mesh.vertices = new Vector3[] { new Vector3(-5f, 0f, -5f), new Vector3(5f, 0f, -5f), new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f) };
					mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
					mesh.triangles = new int[] { 0, 2, 3, 0, 3, 1 };
					break;
				case PrimitiveType.Cube:
					mesh.vertices = CubeVertices();
					int[] tris = new int[36];
					Vector2[] cubeUv = new Vector2[24];
					for (int face = 0; face < 6; face++)
					{
						int v = face * 4;
						int[] quad = { v, v + 2, v + 1, v + 2, v + 3, v + 1 };
						System.Array.Copy(quad, 0, tris, face * 6, 6);
						cubeUv[v] = new Vector2(0f, 0f);
						cubeUv[v + 1] = new Vector2(1f, 0f);
						cubeUv[v + 2] = new Vector2(0f, 1f);
						cubeUv[v + 3] = new Vector2(1f, 1f);
					}
					mesh.uv = cubeUv;
					mesh.triangles = tris;
					break;
				default:
					throw new System.NotSupportedException("CreatePrimitive: the stand-in makes Quad, Plane and Cube only, not " + type);
			}
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			// Each primitive gets a new material of its own. Unity gives every primitive the same
			// shared default material.
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			if (type == PrimitiveType.Cube)
				go.AddComponent<BoxCollider>();
			else
				go.AddComponent<MeshCollider>().sharedMesh = mesh;
			return go;
		}

		// Four corners per face, so that each face has its own normals.
		static Vector3[] CubeVertices()
		{
			Vector3[] dirs = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
			Vector3[] result = new Vector3[24];
			for (int face = 0; face < 6; face++)
			{
				Vector3 n = dirs[face];
				Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.Cross(Vector3.up, n);
				Vector3 w = Vector3.Cross(n, u);
				Vector3 c = n * 0.5f;
				result[face * 4] = c - u * 0.5f - w * 0.5f;
				result[face * 4 + 1] = c + u * 0.5f - w * 0.5f;
				result[face * 4 + 2] = c - u * 0.5f + w * 0.5f;
				result[face * 4 + 3] = c + u * 0.5f + w * 0.5f;
			}
			return result;
		}
	}

	public partial class MeshFilter : Component
	{
		Mesh mSharedMesh;

		public Mesh sharedMesh
		{
			get { return mSharedMesh; }
			set { mSharedMesh = value; }
		}

		/// <summary>This filter's own mesh: the shared mesh is copied on first use, as in the engine.</summary>
		public Mesh mesh
		{
			get
			{
				if (mSharedMesh == null)
				{
					mSharedMesh = new Mesh();
					mSharedMesh.mOwner = this;
				}
				else if (!ReferenceEquals(mSharedMesh.mOwner, this))
				{
					Mesh copy = (Mesh)mSharedMesh.CloneObject();
					copy.name = mSharedMesh.name + " Instance";
					copy.mOwner = this;
					mSharedMesh = copy;
				}
				return mSharedMesh;
			}
			set
			{
				mSharedMesh = value;
				if (value != null)
					value.mOwner = this;
			}
		}
	}

	public partial class Renderer : Component
	{
		bool mEnabled = true;
		Material[] mSharedMaterials = new Material[0];

		public int sortingOrder;
		public int sortingLayerID;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;
		public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public bool useLightProbes
		{
			get { return lightProbeUsage != LightProbeUsage.Off; }
			set { lightProbeUsage = value ? LightProbeUsage.BlendProbes : LightProbeUsage.Off; }
		}

		public string sortingLayerName
		{
			get { return sortingLayerID >= 0 && sortingLayerID < sSortingLayers.Count ? sSortingLayers[sortingLayerID] : string.Empty; }
			set { sortingLayerID = string.IsNullOrEmpty(value) || value == "Default" ? 0 : SortingLayerId(value); }
		}

		static readonly List<string> sSortingLayers = new List<string> { "Default" };

		static int SortingLayerId(string layerName)
		{
			int index = sSortingLayers.IndexOf(layerName);
			if (index < 0)
			{
				sSortingLayers.Add(layerName);
				index = sSortingLayers.Count - 1;
			}
			return index;
		}

		public Material sharedMaterial
		{
			get { return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
			set
			{
				if (mSharedMaterials.Length == 0)
					mSharedMaterials = new Material[1];
				else
					mSharedMaterials = (Material[])mSharedMaterials.Clone();
				mSharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mSharedMaterials.Clone(); }
			set { mSharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (mSharedMaterials.Length == 0)
					return null;
				return OwnMaterial(0);
			}
			set
			{
				sharedMaterial = value;
				if (value != null && value.mOwner == null)
					value.mOwner = this;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[mSharedMaterials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = OwnMaterial(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material OwnMaterial(int index)
		{
			Material shared = mSharedMaterials[index];
			if (shared == null || ReferenceEquals(shared.mOwner, this))
				return shared;
			Material copy = new Material(shared);
			copy.name = shared.name + " (Instance)";
			copy.mOwner = this;
			mSharedMaterials = (Material[])mSharedMaterials.Clone();
			mSharedMaterials[index] = copy;
			return copy;
		}

		/// <summary>Local-space box of what is drawn; null when nothing is.</summary>
		internal virtual Bounds? LocalBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
				return filter.sharedMesh.bounds;
			return null;
		}

		/// <summary>World-space box around what this renderer draws.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds? local = LocalBounds();
				if (!local.HasValue)
					return new Bounds(transform.position, Vector3.zero);
				Vector3 center = local.Value.center;
				Vector3 half = local.Value.extents;
				Bounds result = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
					result.Encapsulate(transform.TransformPoint(center + corner));
				}
				return result;
			}
		}

		/// <summary>True when enabled on an active object and its bounds fall in the view of an enabled camera that draws its layer.</summary>
		public bool isVisible
		{
			get
			{
				// This is worked out on each read from the current camera views. Unity sets it
				// during rendering and counts any camera that draws the object, shadow passes
				// included.
				if (!enabled || !gameObject.activeInHierarchy)
					return false;
				Bounds b = bounds;
				int layerBit = 1 << gameObject.layer;
				foreach (Camera cam in Camera.allCameras)
				{
					if ((cam.cullingMask & layerBit) == 0)
						continue;
					if (InView(cam, b))
						return true;
				}
				return false;
			}
		}

		static bool InView(Camera cam, Bounds b)
		{
			Vector3 min = b.min;
			Vector3 max = b.max;
			float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
			float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				Vector3 v = cam.WorldToViewportPoint(corner);
				minX = Mathf.Min(minX, v.x); maxX = Mathf.Max(maxX, v.x);
				minY = Mathf.Min(minY, v.y); maxY = Mathf.Max(maxY, v.y);
				minZ = Mathf.Min(minZ, v.z); maxZ = Mathf.Max(maxZ, v.z);
			}
			return maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f && maxZ >= cam.nearClipPlane && minZ <= cam.farClipPlane;
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;

		// As in Unity, a new sprite renderer draws with the shared default sprite material.
		static Material sDefaultMaterial;

		public SpriteRenderer()
		{
			if (sDefaultMaterial == null)
				sDefaultMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
			sharedMaterial = sDefaultMaterial;
		}

		internal override Bounds? LocalBounds()
		{
			if (sprite == null)
				return null;
			return sprite.bounds;
		}
	}

	public partial class Font : Object
	{
		public Material material;
		public int fontSize = 16;
	}
}
