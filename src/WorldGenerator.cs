using UnityEngine;

/// <summary>
/// Makes the pasture's ground: a grid of vertices over the ground area of WorldConstraints with
/// gentle hills, drawn as one mesh. Everything that stands on the ground asks it for the height,
/// and the ground-hugging meshes (shadows, light, puddles) take their vertices from its grid.
/// Plants and puddles that grow on the pasture are spawned through it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/WorldGenerator")]
public class WorldGenerator : MonoBehaviour
{
	/// <summary>
	/// The part of the grid that a rectangle covers. Two of them are equal when they cover the
	/// same grid vertices, so meshes are only rebuilt when that changes.
	/// </summary>
	public class VertexData
	{
		public int firstColumn;
		public int firstRow;
		// Vertices along x and along z.
		public int vertsPerRow;
		public int vertsPerColumn;
		public int numVertices;

		public static bool operator ==(VertexData a, VertexData b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			return a.firstColumn == b.firstColumn && a.firstRow == b.firstRow
				&& a.vertsPerRow == b.vertsPerRow && a.vertsPerColumn == b.vertsPerColumn;
		}

		public static bool operator !=(VertexData a, VertexData b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as VertexData);
		}

		public override int GetHashCode()
		{
			return ((firstColumn * 397 + firstRow) * 397 + vertsPerRow) * 397 + vertsPerColumn;
		}
	}

	public float tileSize = 0.5f;
	public float hillHeight = 0.25f;
	// Size of one hill in world units.
	public float hillScale = 6f;
	public int seed = 0;
	// Plants of one kind are not spawned closer together than this unless forced.
	public float minPlantDistance = 0.5f;

	private const int kDefaultGridSize = 2;
	private Vector2 mOrigin;
	private int mColumns;
	private int mRows;
	private float[] mHeights;
	private Vector2 mNoiseOffset;
	private MeshRenderer mRenderer;
	private bool mGenerated = false;

	void Awake()
	{
		Generate();
	}

	/// <summary>
	/// Builds the height grid and the ground mesh.
	/// </summary>
	private void Generate()
	{
		if (mGenerated)
		{
			return;
		}
		mGenerated = true;

		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		Vector2 groundMin = constraints != null ? constraints.groundMin : new Vector2(-15f, -5f);
		Vector2 groundMax = constraints != null ? constraints.groundMax : new Vector2(15f, 10f);
		mOrigin = groundMin;
		mColumns = Mathf.Max(kDefaultGridSize, Mathf.CeilToInt((groundMax.x - groundMin.x) / tileSize) + 1);
		mRows = Mathf.Max(kDefaultGridSize, Mathf.CeilToInt((groundMax.y - groundMin.y) / tileSize) + 1);

		System.Random random = new System.Random(seed);
		mNoiseOffset = new Vector2((float)random.NextDouble() * 1000f, (float)random.NextDouble() * 1000f);
		mHeights = new float[mColumns * mRows];
		for (int column = 0; column < mColumns; column++)
		{
			for (int row = 0; row < mRows; row++)
			{
				float x = mOrigin.x + column * tileSize;
				float z = mOrigin.y + row * tileSize;
				float noise = Mathf.PerlinNoise(mNoiseOffset.x + x / hillScale, mNoiseOffset.y + z / hillScale);
				mHeights[column * mRows + row] = noise * hillHeight;
			}
		}

		BuildGroundMesh();
	}

	private void BuildGroundMesh()
	{
		Vector3[] vertices = new Vector3[mColumns * mRows];
		Vector2[] uvs = new Vector2[vertices.Length];
		for (int column = 0; column < mColumns; column++)
		{
			for (int row = 0; row < mRows; row++)
			{
				int index = column * mRows + row;
				vertices[index] = new Vector3(mOrigin.x + column * tileSize, mHeights[index], mOrigin.y + row * tileSize) - transform.position;
				uvs[index] = new Vector2((float)column / (mColumns - 1), (float)row / (mRows - 1));
			}
		}
		int[] triangles = new int[(mColumns - 1) * (mRows - 1) * 6];
		int t = 0;
		for (int column = 0; column < mColumns - 1; column++)
		{
			for (int row = 0; row < mRows - 1; row++)
			{
				int index = column * mRows + row;
				triangles[t++] = index;
				triangles[t++] = index + 1;
				triangles[t++] = index + 1 + mRows;
				triangles[t++] = index;
				triangles[t++] = index + 1 + mRows;
				triangles[t++] = index + mRows;
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = "Ground";
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		filter.sharedMesh = mesh;
		// The ground takes the rays that look for it on the Terrain layer (placing props, screen to ground).
		gameObject.layer = LayerID.Terrain;
		MeshCollider ground = GetComponent<MeshCollider>();
		if (ground == null)
		{
			ground = gameObject.AddComponent<MeshCollider>();
		}
		ground.sharedMesh = mesh;
		mRenderer = GetComponent<MeshRenderer>();
		if (mRenderer == null)
		{
			mRenderer = gameObject.AddComponent<MeshRenderer>();
		}
	}

	/// <summary>
	/// The environment's ground look.
	/// </summary>
	public void SetGroundMaterial(Material material)
	{
		Generate();
		mRenderer.sharedMaterial = material;
	}

	public float GetGroundHeight(Vector3 position)
	{
		return GetGroundHeight(position.x, position.z);
	}

	/// <summary>
	/// The ground height at x, z, interpolated between the four grid vertices around it; outside
	/// the ground the height of its nearest edge.
	/// </summary>
	public float GetGroundHeight(float x, float z)
	{
		Generate();
		float gridX = Mathf.Clamp((x - mOrigin.x) / tileSize, 0f, mColumns - 1);
		float gridZ = Mathf.Clamp((z - mOrigin.y) / tileSize, 0f, mRows - 1);
		int column = Mathf.Min((int)gridX, mColumns - 2);
		int row = Mathf.Min((int)gridZ, mRows - 2);
		float fx = gridX - column;
		float fz = gridZ - row;
		float h00 = mHeights[column * mRows + row];
		float h01 = mHeights[column * mRows + row + 1];
		float h10 = mHeights[(column + 1) * mRows + row];
		float h11 = mHeights[(column + 1) * mRows + row + 1];
		return Mathf.Lerp(Mathf.Lerp(h00, h01, fz), Mathf.Lerp(h10, h11, fz), fx);
	}

	/// <summary>
	/// The grid vertices that cover rect (x and z of the world): one more on each side than the
	/// tiles it touches, so the mesh built from them spans the whole rect.
	/// </summary>
	public VertexData GetVertexDataInRect(Rect rect, Vector2 anchor)
	{
		Generate();
		int firstColumn = Mathf.Clamp(Mathf.FloorToInt((rect.xMin - mOrigin.x) / tileSize), 0, mColumns - 1);
		int lastColumn = Mathf.Clamp(Mathf.CeilToInt((rect.xMax - mOrigin.x) / tileSize), 0, mColumns - 1);
		int firstRow = Mathf.Clamp(Mathf.FloorToInt((rect.yMin - mOrigin.y) / tileSize), 0, mRows - 1);
		int lastRow = Mathf.Clamp(Mathf.CeilToInt((rect.yMax - mOrigin.y) / tileSize), 0, mRows - 1);

		VertexData data = new VertexData();
		data.firstColumn = firstColumn;
		data.firstRow = firstRow;
		data.vertsPerRow = lastColumn - firstColumn + 1;
		data.vertsPerColumn = lastRow - firstRow + 1;
		// A rect that lies wholly outside the ground covers a single edge line, which makes no mesh.
		if (data.vertsPerRow < 2 || data.vertsPerColumn < 2)
		{
			data.vertsPerRow = 0;
			data.vertsPerColumn = 0;
		}
		data.numVertices = data.vertsPerRow * data.vertsPerColumn;
		return data;
	}

	/// <summary>
	/// Fills vertices with the grid points of data, pulled in to the edges of rect and lying on
	/// the ground. They are relative to the rect's anchor point (anchor 0.5, 0.5 is its centre),
	/// where the mesh object stands, with the ground height as y. Column after column along x,
	/// each running along z. The buffer is grown if it is too small.
	/// </summary>
	public Vector3[] GetVerticesInRect(Rect rect, Vector2 anchor, VertexData data, Vector3[] vertices)
	{
		if (data == null || data.numVertices <= 0)
		{
			return null;
		}
		if (vertices == null || vertices.Length < data.numVertices)
		{
			vertices = new Vector3[data.numVertices];
		}

		float anchorX = rect.xMin + rect.width * anchor.x;
		float anchorZ = rect.yMin + rect.height * anchor.y;
		for (int column = 0; column < data.vertsPerRow; column++)
		{
			float x = Mathf.Clamp(mOrigin.x + (data.firstColumn + column) * tileSize, rect.xMin, rect.xMax);
			for (int row = 0; row < data.vertsPerColumn; row++)
			{
				float z = Mathf.Clamp(mOrigin.y + (data.firstRow + row) * tileSize, rect.yMin, rect.yMax);
				vertices[column * data.vertsPerColumn + row] = new Vector3(x - anchorX, GetGroundHeight(x, z), z - anchorZ);
			}
		}
		return vertices;
	}

	/// <summary>
	/// A new puddle on the ground at position.
	/// </summary>
	public GameObject SpawnPuddle(Vector3 position)
	{
		position.y = GetGroundHeight(position);
		return ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPuddlePuddle, 0, false, true, position);
	}

	/// <summary>
	/// Grass grows at position; null when the spot is refused (see SpawnPlant).
	/// </summary>
	public GameObject SpawnGrass(Vector3 position, bool force)
	{
		return SpawnPlant(ObjectPool.ObjectType.kConsumableGrass, position, force);
	}

	public GameObject SpawnFlower(Vector3 position, bool force)
	{
		return SpawnPlant(ObjectPool.ObjectType.kConsumableFlower, position, force);
	}

	/// <summary>
	/// Spawns a plant of the type on the ground. Outside the world it is always refused; unless
	/// forced, also when a plant of the same type stands too close.
	/// </summary>
	private GameObject SpawnPlant(ObjectPool.ObjectType type, Vector3 position, bool force)
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints != null && !constraints.IsInWorldBounds(position))
		{
			return null;
		}
		ObjectPool pool = ObjectPool.GetInstance();
		if (!force)
		{
			foreach (GameObject other in pool.GetObjectsInPasture(type))
			{
				Vector3 delta = other.transform.position - position;
				delta.y = 0f;
				if (delta.sqrMagnitude < minPlantDistance * minPlantDistance)
				{
					return null;
				}
			}
		}
		position.y = GetGroundHeight(position);
		return pool.GetObject(type, 0, true, true, position);
	}
}
