using UnityEngine;

/// <summary>
/// A radial cooldown dial: a pie slice of the sprite that starts at twelve o'clock and covers the
/// given share of the full turn, in the chosen turn direction.
/// </summary>
public class CooldownMeshGenerator : MonoBehaviour
{
	public enum TurnDirection
	{
		DirectionCounterClockwise,
		DirectionClockwise
	}

	// Segments of a full turn; a slice uses as many as it covers.
	private const int kSegments = 48;

	public Sprite sprite;
	public float radius = 0.5f;
	public TurnDirection mTurnDirection = TurnDirection.DirectionCounterClockwise;

	private Mesh mMesh = null;
	// What the mesh was last built with, so that an unchanged call rebuilds nothing.
	private float mBuiltProgress = -1f;
	private float mBuiltAlpha = -1f;
	private float mBuiltRadius = -1f;
	private TurnDirection mBuiltDirection;
	private Sprite mBuiltSprite;

	/// <summary>
	/// Adds the mesh filter and renderer that draw the dial; a material, when given, is put on the
	/// renderer.
	/// </summary>
	public void Init(Material material)
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		if (material != null)
		{
			meshRenderer.sharedMaterial = material;
		}
		if (mMesh == null)
		{
			mMesh = new Mesh();
			mMesh.name = name + "_Cooldown";
		}
		meshFilter.sharedMesh = mMesh;
		mBuiltProgress = -1f;
	}

	/// <summary>
	/// Shows the share progress (0 to 1) of the full turn, with the given opacity.
	/// </summary>
	public void UpdateMesh(float progress, float alpha)
	{
		if (mMesh == null)
		{
			Init(null);
		}
		progress = Mathf.Clamp01(progress);
		alpha = Mathf.Clamp01(alpha);
		if (progress == mBuiltProgress && alpha == mBuiltAlpha && radius == mBuiltRadius && mTurnDirection == mBuiltDirection && sprite == mBuiltSprite)
		{
			return;
		}
		mBuiltProgress = progress;
		mBuiltAlpha = alpha;
		mBuiltRadius = radius;
		mBuiltDirection = mTurnDirection;
		mBuiltSprite = sprite;

		mMesh.Clear();
		if (progress <= 0f)
		{
			return;
		}

		int segments = Mathf.Max(1, Mathf.CeilToInt(progress * kSegments));
		Vector3[] vertices = new Vector3[segments + 2];
		Vector2[] uv = new Vector2[segments + 2];
		Color[] colors = new Color[segments + 2];
		int[] triangles = new int[segments * 3];

		Rect uvRect = GetSpriteUVRect();
		Color color = new Color(1f, 1f, 1f, alpha);
		bool clockwise = mTurnDirection == TurnDirection.DirectionClockwise;
		float sweep = progress * 2f * Mathf.PI * (clockwise ? -1f : 1f);

		vertices[0] = Constant.Vector3.zero;
		uv[0] = uvRect.center;
		colors[0] = color;
		for (int i = 0; i <= segments; i++)
		{
			float angle = 0.5f * Mathf.PI + sweep * i / segments;
			float x = Mathf.Cos(angle);
			float y = Mathf.Sin(angle);
			vertices[i + 1] = new Vector3(x * radius, y * radius, 0f);
			// The square around the circle maps onto the sprite's part of its texture.
			uv[i + 1] = new Vector2(uvRect.center.x + x * 0.5f * uvRect.width, uvRect.center.y + y * 0.5f * uvRect.height);
			colors[i + 1] = color;
		}
		for (int i = 0; i < segments; i++)
		{
			// Clockwise on screen faces the camera, whichever way the slice grows.
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = clockwise ? i + 1 : i + 2;
			triangles[i * 3 + 2] = clockwise ? i + 2 : i + 1;
		}

		mMesh.vertices = vertices;
		mMesh.uv = uv;
		mMesh.colors = colors;
		mMesh.triangles = triangles;
		mMesh.RecalculateBounds();
	}

	/// <summary>
	/// The sprite's rectangle in its texture, in texture coordinates (the whole texture without a
	/// sprite).
	/// </summary>
	private Rect GetSpriteUVRect()
	{
		if (sprite == null || sprite.texture == null || sprite.texture.width <= 0 || sprite.texture.height <= 0)
		{
			return new Rect(0f, 0f, 1f, 1f);
		}
		Rect rect = sprite.textureRect;
		float width = sprite.texture.width;
		float height = sprite.texture.height;
		return new Rect(rect.x / width, rect.y / height, rect.width / width, rect.height / height);
	}

	private void OnDestroy()
	{
		if (mMesh != null)
		{
			Destroy(mMesh);
		}
	}
}
