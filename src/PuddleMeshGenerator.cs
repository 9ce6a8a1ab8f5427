/*
 * Draws a puddle as two meshes laid over the terrain, with animated growing, shrinking and
 * bouncing, plus small grass seedlings that grow in with the puddle. Both meshes share one vertex
 * and triangle grid taken from the world generator, but UpdateUVs maps each one to its own sprite
 * using its own sub-size from CalculateSubSizesForMeshSize. Coroutines only change sizes and set
 * mDirty, and LateUpdate rebuilds the geometry at most once per frame. SetSize drives growth and,
 * once the size passes half the default, turns the puddle into a big puddle and removes the
 * seedlings. Init only treats the puddle as loaded if OnLoad has already set
 * mIsLoadedFromSavegame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/PuddleMeshGenerator")]
public class PuddleMeshGenerator : MeshGenerator, IResetable, ISavegameSerializeable
{
	public Sprite[] normalPuddleSprites;

	public Sprite[] transparentPuddleSprites;

	public Sprite[] grassSprites;

	/// <summary>
	/// Second mesh; it shares the vertices and triangles of mCachedMesh but gets its own UVs and is
	/// drawn by the child object created in Init.
	/// </summary>
	private CachedMesh mMeshTransparent;

	/// <summary>
	/// Set by the saveSize setter so that Init spawns seedlings for a loaded puddle only if it was
	/// still small when saved.
	/// </summary>
	private bool mSpawnSeedlingsAtStart = true;
	public int minSeedlings;
	public int maxSeedlings;

	private int _spriteIndex;
	[SaveGameValue]
	public int spriteIndex
	{
		get { return _spriteIndex; }
		set { _spriteIndex = value; }
	}

	[SaveGameValue]
	public Vector2 saveSize
	{
		get
		{
			return shadowSize;
		}
		set
		{
			// t is the mean ratio of the saved size to the current shadowSize, and SetSize then
			// scales mDefaultSize by it. For example, shadowSize (2,2) and saved (1,1.5) give t =
			// (0.5 + 0.75) / 2 = 0.625, so no seedlings are spawned.
			float t = (value.x / shadowSize.x + value.y / shadowSize.y) / 2.0f;
			mSpawnSeedlingsAtStart = t < 0.5f;

			SetSize(t);
		}
	}

	private bool mRemovingSeedlings = false;
	public float sizeChangeDuration = 1.0f;

	/// <summary>
	/// Target size for Grow; a SetSize call made during growth changes this target instead of
	/// shadowSize.
	/// </summary>
	private Vector2 toGrow = Constant.Vector2.zero;

	public Material seedlingMaterial;

	private bool mIsBeingRemoved;
	private bool mIsLoadedFromSavegame;
	private bool mIsGrowing;
	
	/// <summary>
	/// Sub-sizes of the two meshes in world units, clamped to [0.001, 5]; the Bounce coroutine
	/// writes them directly while the matching animated flag below is set.
	/// </summary>
	private Vector2 mTransparentMeshSize = Constant.Vector2.zero;
	private Vector2 mNormalMeshSize = Constant.Vector2.zero;
	private bool mTransparentMeshIsAnimated;
	private bool mNormalMeshIsAnimated;

	private bool _isBigPuddle;
	public bool isBigPuddle
	{
		get { return _isBigPuddle; }
		private set { _isBigPuddle = value; }
	}

	/// <summary>
	/// Lookup-texture coordinates for the chosen sprites, written unchanged into every vertex's
	/// uv2.
	/// </summary>
	private Vector2 mNormalLookup;
	private Vector2 mTransparentLookup;

	private Color mPuddleColor = Constant.Color.white;
	
	private GameObject mSeedlingCarrier;
	private BoxCollider mWorldCollider;
	private BoxCollider mInputCollider;

	protected override void Init()
	{
		base.Init();

		SetRandomSpriteIndex();

		// One-vertex placeholders; the real vertex counts are set by GenerateAlignedMesh.
		mCachedMesh.UpdateVertexAmount(1);
		mMeshTransparent = new CachedMesh("TransparentPuddleMesh");
		mMeshTransparent.UpdateVertexAmount(1);

		// Update atlas material
		LookupTextureManager.GetInstance().InitializeMaterial(shadowMaterial, "puddles");
		// If the lookup manager left the atlas texture unset, the material is bound through the
		// asset bundle instead.
		if (shadowMaterial.mainTexture == null)
		{
			AssetBundleManager.instance.SetupMaterialReference(shadowMaterial, "spritesheets", "puddles");
		}

		{
			// Create child object
			GameObject gameObject = new GameObject("normal");
			gameObject.layer = this.gameObject.layer;
			gameObject.AddComponent<MeshFilter>().mesh = mMeshTransparent.mesh;

			var renderer = gameObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = shadowMaterial;

			renderer.DisableShadowAndReflectionSettings();

			gameObject.transform.parent = this.gameObject.transform;
			gameObject.transform.localPosition = new Vector3(0, 0, 0.001f);
		}

		{
			// Use this object for shadows
			mShadow = this.gameObject;
			var renderer = mShadow.AddComponent<MeshRenderer>();

			renderer.sharedMaterial = shadowMaterial;
			renderer.DisableShadowAndReflectionSettings();

			mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;
			mShadow.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
		}

		// A BoxCollider must already exist on this object; it is made a trigger and resized
		// together with the input collider.
		mWorldCollider = GetComponent<BoxCollider>();
		mWorldCollider.isTrigger = true;

		{
			// Create another collider for handling input only on the objects layer
			GameObject inputCollider = new GameObject("InputObject");
			inputCollider.layer = LayerID.RaycastOnly;
			inputCollider.transform.parent = transform;
			inputCollider.transform.localPosition = Constant.Vector3.zero;
			inputCollider.transform.localScale = Constant.Vector3.one;

			mInputCollider = inputCollider.AddComponent<BoxCollider>();
			mInputCollider.isTrigger = true;

			InputCollider puddleInput = inputCollider.AddComponent<InputCollider>();
			puddleInput.handler = GetComponent<InputHandler>();
		}

		// This changes the shared material, so every renderer using that material gets the same
		// render queue.
		GetComponent<Renderer>().sharedMaterial.renderQueue = 2010;

		if (!mIsLoadedFromSavegame || mSpawnSeedlingsAtStart)
		{
			SpawnSeedlings();

			// A loaded puddle does not start Grow, because SetSize skips it while loading, so its
			// seedlings are shown here at once.
			if (mIsLoadedFromSavegame)
			{
				SpriteRenderer[] rendererToEnable = GetComponentsInChildren<SpriteRenderer>();
				for (int i = 0; i < rendererToEnable.Length; i++)
				{
					rendererToEnable[i].enabled = true;
				}
			}
		}

		// initialize with zero-mesh size
		shadowSize = Constant.Vector2.zero;
		GenerateAlignedMesh(transform.position, shadowSize);
	}

	protected override void UpdateUVs(Vector3 position, Vector2 meshSize, Vector3[] verts, Color? vertexColor)
	{
		// Sizes are recalculated because a bounce may have changed them since the last mesh build.
		CalculateSubSizesForMeshSize(meshSize);

		{
			// for first mesh (transparent with water color tint)
			Color[] colors = mCachedMesh.colors;
			Vector2[] uv = mCachedMesh.uv;
			Vector2[] uv2 = mCachedMesh.uv2;

			Sprite sprite = transparentPuddleSprites[spriteIndex];
			float valueOffsetX = mTransparentMeshSize.x * shadowAnchor.x;
			float valueOffsetY = mTransparentMeshSize.y * shadowAnchor.y;
			Rect texRect = sprite.textureRect;
			Texture2D tex = sprite.texture;
			float textureWidth = tex.width;
			float textureHeight = tex.height;

			float shadowWidth = texRect.width;
			float shadowHeight = texRect.height;
			float shadowX = texRect.xMin;
			float shadowY = texRect.yMin;

			for (int i = 0; i < verts.Length; i++)
			{
				colors[i] = mPuddleColor;
				uv2[i] = mTransparentLookup;
				// The vertex position is shifted by the anchor offset, normalized by the mesh
				// size, and placed in the sprite rect in texels, then divided by the texture size.
				// With size 2 and anchor 0.5, x = -1 maps to xMin/width and x = 1 maps to (xMin +
				// rect width)/width. Because the shared grid spans the larger sub-size, the
				// smaller mesh's outer vertices map past its sprite rect.
				uv[i].x = (((verts[i].x + valueOffsetX) / mTransparentMeshSize.x) * shadowWidth + shadowX) / textureWidth;
				uv[i].y = (((verts[i].z + valueOffsetY) / mTransparentMeshSize.y) * shadowHeight + shadowY) / textureHeight;
			}

			mCachedMesh.colors = colors;
			mCachedMesh.uv = uv;
			mCachedMesh.uv2 = uv2;
		}

		{
			// for second mesh (transparent fading into the ground)
			Sprite sprite = normalPuddleSprites[spriteIndex];
			// These are the same vertices that GenerateAlignedMesh wrote to both meshes.
			Vector3[] verts2 = mMeshTransparent.vertices;
			float valueOffsetX2 = mNormalMeshSize.x * shadowAnchor.x;
			float valueOffsetY2 = mNormalMeshSize.y * shadowAnchor.y;
			Color[] colors2 = mMeshTransparent.colors;
			Vector2[] uv2 = mMeshTransparent.uv;
			Vector2[] uv2_2 = mMeshTransparent.uv2;

			Rect texRect = sprite.textureRect;
			Texture2D tex = sprite.texture;
			float textureWidth = tex.width;
			float textureHeight = tex.height;

			float shadowWidth = texRect.width;
			float shadowHeight = texRect.height;
			float shadowX = texRect.xMin;
			float shadowY = texRect.yMin;

			for (int i = 0; i < verts2.Length; i++)
			{
				colors2[i] = mPuddleColor;
				uv2_2[i] = mNormalLookup;
				uv2[i].x = (((verts2[i].x + valueOffsetX2) / mNormalMeshSize.x) * shadowWidth + shadowX) / textureWidth;
				uv2[i].y = (((verts2[i].z + valueOffsetY2) / mNormalMeshSize.y) * shadowHeight + shadowY) / textureHeight;
			}

			mMeshTransparent.colors = colors2;
			mMeshTransparent.uv = uv2;
			mMeshTransparent.uv2 = uv2_2;
		}

		// The colliders follow the transparent sub-size, so they track bounces as well.
		UpdateColliderPosition();
	}

	/// <summary>
	/// calculates and update the box collider offset and size
	/// </summary>
	private void UpdateColliderPosition()
	{
		Vector3 size = new Vector3(mTransparentMeshSize.x, 0.05f, mTransparentMeshSize.y);
		mWorldCollider.size = size;
		mInputCollider.size = size;

		float height = mWorldGen.GetGroundHeight(transform.position);

		// The y value puts the collider on the ground under the pivot. The x and z shifts offset
		// the center for the anchor: anchor 0.5 gives 0, and anchor 0 gives +size/2.
		Vector3 center = new Vector3(-size.x * (shadowAnchor.x - 0.5f), height - transform.position.y,-size.y * (shadowAnchor.y - 0.5f));
		mWorldCollider.center = center;
		mInputCollider.center = center;
	}

	protected override bool GenerateAlignedMesh(Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null)
	{
		// A zero size returns false without changing anything, so the previous geometry stays
		// visible.
		if (meshSize.sqrMagnitude <= 0.0f)
		{
			return false;
		}

		if (vertexColor == null)
		{
			vertexColor = Constant.Color.white;
		}

		CalculateSubSizesForMeshSize(meshSize);

		// The rect covers the larger of the two sub-sizes in each axis, placed around the anchor,
		// so one grid serves both meshes.
		Rect rect = new Rect	(position.x - Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x) * shadowAnchor.x,
								 position.z - Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y) * shadowAnchor.y,
								 Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x),
								 Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y)
		);

		WorldGenerator.VertexData vd = mWorldGen.GetVertexDataInRect(rect, shadowAnchor);

		if (vd.vertsPerColumn <= 0 || vd.vertsPerRow <= 0)
		{
			return false;
		}

		mCachedMesh.UpdateVertexAmount(vd.numVertices);
		mMeshTransparent.UpdateVertexAmount(vd.numVertices);

		Vector3[] verts = mWorldGen.GetVerticesInRect(rect, shadowAnchor, vd, mCachedMesh.vertices);

		if (verts == null || vd.vertsPerColumn <= 0 || vd.vertsPerRow <= 0)
		{
			return false;
		}

		// two triangles per rectangle
		int n = (vd.vertsPerRow - 1) * (vd.vertsPerColumn - 1) * 6;
		mCachedMesh.UpdateTriangleAmount(n);
		mMeshTransparent.UpdateTriangleAmount(n);

		int[] indices = mCachedMesh.triangles;
		int x = 0;
		int zmod = 0;
		for (int i = 0; i < n; i+=6)
		{
			indices[i] 		= x;
			indices[i+1]	= x + 1;
			indices[i+2]	= x + 1 + vd.vertsPerColumn;
			
			indices[i+3]	= x;
			indices[i+4]	= x + vd.vertsPerColumn + 1;
			indices[i+5]	= x + vd.vertsPerColumn;

			x++;
			zmod++;
			if (zmod == vd.vertsPerColumn - 1) { x++; zmod = 0; }
		}
		// Index entries past n are set to 0, which makes them degenerate triangles that draw
		// nothing.
		for (int i = n; i < indices.Length; ++i)
		{
			indices[i] = 0;
		}

		mCachedMesh.vertices = verts;
		mCachedMesh.triangles = indices;
		// Both meshes get the same vertex and index arrays; they differ only in UVs, colors and
		// uv2.
		mMeshTransparent.vertices = verts;
		mMeshTransparent.triangles = indices;
		// Rendering doesn't work without this call.
		mCachedMesh.mesh.RecalculateBounds();
		mMeshTransparent.mesh.RecalculateBounds();

		if (generateUvs)
		{
			UpdateUVs(transform.position, meshSize, verts, vertexColor);
		}
		return true;
	}

	public void LateUpdate()
	{
		// Coroutines and setters may set mDirty several times in a frame; this rebuilds once,
		// after all of them have run.
		if (mDirty)
		{
			GenerateAlignedMesh(transform.position, shadowSize);
			mDirty = false;
		}
	}

	void OnDrawGizmos()
	{
		Vector3 p0 = transform.position - new Vector3(shadowSize.x * (shadowAnchor.x - 0.5f), -0.2f, shadowSize.y * (shadowAnchor.y - 0.5f));
		Vector3 size = new Vector3(shadowSize.x, 0.4f, shadowSize.y);

		Gizmos.color = new Color(0.1f, 0.25f, 0.7f, 0.1f);
		Gizmos.DrawCube(p0, size);
		Gizmos.color = new Color(0.1f, 0.25f, 0.6f, 0.5f);
		Gizmos.DrawWireCube(p0, size);
	}

	public void Shrink()
	{
		// mIsBeingRemoved makes SetSize ignore further calls, and stopping all coroutines cancels
		// any Grow or Bounce that would otherwise keep resizing.
		mIsBeingRemoved = true;
		StopAllCoroutines();
		
		GetComponent<Consumable>().enabled = false;
		StartCoroutine(ShrinkAway(sizeChangeDuration));
	}

	private IEnumerator ShrinkAway(float duration)
	{
		float timer = 0.0f;
		Vector2 originalSize = shadowSize;
		// Big puddles have already removed their seedlings in SetSize.
		if (!isBigPuddle)
		{
			RemoveSeedlings();
		}

		while (timer < duration)
		{
			timer += Time.deltaTime;
			var percentage = timer / duration;
			// The size falls linearly from its current value to zero over the given duration
			// before the object goes back to the pool.
			shadowSize = (1.0f - percentage) * originalSize;
			mDirty = true;

			yield return new WaitForEndOfFrame();
		}

		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPuddlePuddle);

		yield return null;
	}

	private void SpawnSeedlings()
	{
		if (mSeedlingCarrier == null)
		{
			mSeedlingCarrier = new GameObject("seedlings");
			mSeedlingCarrier.transform.parent = this.gameObject.transform;
			mSeedlingCarrier.transform.localPosition = Constant.Vector3.zero;
		}

		// The upper bound is maxSeedlings + 1 because the integer Random.Range excludes its
		// maximum, so maxSeedlings itself can be chosen.
		var spawnAmount = Random.Range(minSeedlings, maxSeedlings + 1);
		var positionList = new List<Vector3>();
		for (int i = 0; i < spawnAmount; i++)
		{
			var spawn = new GameObject("seedling");
			spawn.transform.parent = mSeedlingCarrier.transform;
			var spriteRenderer = spawn.AddComponent<SpriteRenderer>();
			// Seedlings stay hidden until Grow, Init for a loaded puddle, or Reset enables their
			// renderers.
			spriteRenderer.enabled = false;
			spriteRenderer.material = seedlingMaterial;
			
			// update textures
			spriteRenderer.sprite = grassSprites[Random.Range(0, grassSprites.Length)];
			spriteRenderer.color = new Color(107/255.0f, 145/255.0f, 26/255.0f);

			var position = CalculateSeedlingPosition();
			int emergencyExit = 50;
			// New positions are tried until one is far enough from the others; after 50 failures
			// SpawnSeedlings returns and no further seedlings are created.
			while (PositionToCloseToOtherSeedling(position, positionList))
			{
				position = CalculateSeedlingPosition();
				--emergencyExit;
				if (emergencyExit <= 0) { return; }
			}
			positionList.Add(position);
			
			Vector3 worldPosition = transform.position + position;

			float seedlingOffset = 0.1f;
			// The seedling is placed 0.1 below the ground height at its own position.
			worldPosition.y = mWorldGen.GetGroundHeight(worldPosition) - seedlingOffset;
			spawn.transform.position = worldPosition;
		}
	}

	private Vector3 CalculateSeedlingPosition()
	{
		var offsetPercentageX = 0.2f;
		var offsetPercentageZ = 0.2f;
		// Offsets are local to the puddle pivot, within ±0.2 on x and z, with y left at 0 for the
		// caller to fill in.
		return new Vector3(Random.Range(-offsetPercentageX, offsetPercentageX), 0, Random.Range(-offsetPercentageZ, offsetPercentageZ));
	}

	private bool PositionToCloseToOtherSeedling(Vector3 newPos, List<Vector3> otherPositions)
	{
		const float tolerance = 0.1f;
		float xTol = tolerance;
		float zTol = tolerance;
		
		bool wasClose = false;
		for (int i = 0; i < otherPositions.Count; i++)
		{
			// Two positions conflict only when both x and z are within 0.1, a square test rather
			// than a distance test. An empty list always gives false.
			wasClose |= Mathf.Abs(otherPositions[i].x - newPos.x) < xTol && Mathf.Abs(otherPositions[i].z - newPos.z) < zTol;
		}
		
		return wasClose;
	}
	
	private IEnumerator Grow(float duration)
	{
		// The requested size becomes the target and the visible size starts again from zero.
		toGrow = shadowSize;
		shadowSize = Constant.Vector2.zero;

		float timer = 0.0f;
		mIsGrowing = true;

		// This enables every SpriteRenderer under the puddle, the seedlings included.
		SpriteRenderer[] seedlingRenderer = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < seedlingRenderer.Length; i++)
		{
			if (seedlingRenderer[i] != null)
			{
				seedlingRenderer[i].enabled = true;
			}
		}
		Transform[] seedlings = null;
		if (mSeedlingCarrier != null)
		{
			seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform).ToArray();
		}
		
		while (timer < duration)
		{
			timer += Time.deltaTime;
			var percentage = timer / duration;
			shadowSize = toGrow * percentage;
			mDirty = true;

			if (mSeedlingCarrier != null)
			{
				float xScaleOffset = 0.75f;
				float initialScaleX = 0.15f;
				// The seedling height follows the progress directly, while the width stays at 0.15
				// until 75% and then rises to 1. At 0.875 progress the width is Lerp(0.15, 1, 0.5)
				// = 0.575.
				float valueX = (percentage < xScaleOffset ? initialScaleX : Mathf.Lerp(initialScaleX, 1.0f, (percentage - xScaleOffset) / (1.0f - xScaleOffset)));
				Vector3 scale = new Vector3(valueX, percentage, 1.0f);

				if (seedlings != null)
				{
					for (int i = 0; i < seedlings.Length; i++)
					{
						if (seedlings[i] != null)
						{
							seedlings[i].localScale = scale;
						}
					}
				}
			}
			
			yield return null;
		}

		// The last frame's progress is not exactly 1, so the full scale is set here.
		if (seedlings != null)
		{
			for (int i = 0; i < seedlings.Length; i++)
			{
				if (seedlings[i] != null)
				{
					seedlings[i].localScale = Constant.Vector3.one;
				}
			}
		}
		mIsGrowing = false;
		yield return null;	
	}

	public void SetSize(float size)
	{
		// size is a fraction of mDefaultSize; 1 gives the default size.
		if (mIsBeingRemoved) { return; }
		
		if (mIsGrowing)
		{
			toGrow = mDefaultSize * size;
			return;
		}
		
		Vector2 oldSize = shadowSize;
		shadowSize = mDefaultSize * size;

		// Growth only starts when the puddle goes from zero to a positive size and is not being
		// loaded, since loaded puddles appear at their saved size at once.
		if (oldSize == Constant.Vector2.zero && shadowSize.sqrMagnitude > 0 && !mIsLoadedFromSavegame)
		{
			StartCoroutine(Grow(sizeChangeDuration));
		}

		// A loaded puddle is rebuilt even when the size is unchanged, so its mesh matches the
		// saved state.
		if (shadowSize != oldSize || mIsLoadedFromSavegame) { mDirty = true; }

		// Passing half the default size happens once: spawning is forbidden, the seedlings shrink
		// away, and the transparent mesh bounces out to 1.3 times the default size and then
		// settles at the default size.
		if (!isBigPuddle && size > 0.5f)
		{
			GetComponent<PuddleController>().ForbidSpawn();
			RemoveSeedlings();
			StartCoroutine(Bounce(false, true));

			isBigPuddle = true;
			// Tutorial and challenge progress are only reported outside of savegame loading, so
			// restoring a big puddle does not count again.
			if (GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.FinishedLoading())
			{
				TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesLarge>(position: transform.position + Checkmark.OFFSET_PLANT);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePuddles>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
			}
		}
	}

	public void Bounce()
	{
		// A bounce already in progress is not restarted.
		if (mTransparentMeshIsAnimated)
		{
			return;
		}
		StartCoroutine(Bounce(true, false));
	}

	private IEnumerator Bounce(bool returnToSize, bool onlyBounceTransparent = true)
	{
		// While these flags are set, CalculateSubSizesForMeshSize keeps the sizes written here.
		// The public Bounce animates both meshes up to 1.3 times and back, and the call from
		// SetSize animates only the transparent mesh, toward mDefaultSize.
		mNormalMeshIsAnimated = !onlyBounceTransparent;
		mTransparentMeshIsAnimated = true;
		float timer = 0;
		var duration = 0.25f;
		var percentage = 0.0f;
		const float mid = 0.5f;

		Vector2 startSize = mTransparentMeshSize;
		Vector2 midSize = returnToSize ? startSize * 1.3f : mDefaultSize * 1.3f;
		Vector2 endSize = returnToSize ? startSize : mDefaultSize;

		Vector2 startSizeNormal = mNormalMeshSize;
		Vector2 midSizeNormal = returnToSize ? startSizeNormal * 1.3f : mDefaultSize * 1.3f;
		Vector2 endSizeNormal = returnToSize ? startSizeNormal : mDefaultSize;

		while (timer < duration)
		{
			timer += Time.deltaTime;
			percentage = timer / duration;
			// The size rises to midSize over the first half of the 0.25 seconds and returns to
			// endSize over the second half.
			if (percentage < mid)
			{
				mTransparentMeshSize = Vector2.Lerp(startSize, midSize, (percentage) * 2);

				if (!onlyBounceTransparent)
				{
					mNormalMeshSize = Vector2.Lerp(startSizeNormal, midSizeNormal, (percentage) * 2);
				}
			}
			else
			{
				mTransparentMeshSize = Vector2.Lerp(midSize, endSize, (percentage - mid) * 2);

				if (!onlyBounceTransparent)
				{
					mNormalMeshSize = Vector2.Lerp(midSizeNormal, endSizeNormal, (percentage - mid) * 2);
				}
			}

			mDirty = true;
			yield return new WaitForEndOfFrame();
		}

		mTransparentMeshIsAnimated = false;
		mNormalMeshIsAnimated = false;
		yield return null;
	}

	public void RemoveSeedlings()
	{
		// mRemovingSeedlings stops a second shrink from starting while one is running.
		if (mSeedlingCarrier != null && !mRemovingSeedlings)
		{
			StartCoroutine(ShrinkSeedlings(sizeChangeDuration/2.0f));
		}
	}

	/// <summary>
	/// Runs Grow's scale curve in reverse over half of sizeChangeDuration, then destroys the
	/// carrier. After that Unity treats the reference as null, so SpawnSeedlings will create a new
	/// carrier.
	/// </summary>
	private IEnumerator ShrinkSeedlings(float duration)
	{
		mRemovingSeedlings = true;
		float timer = 0;
		Transform[] seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform).ToArray();

		while (timer < duration)
		{
			timer += Time.deltaTime;
			var percentage = timer / duration;
			percentage = 1.0f - percentage;
			float xScaleOffset = 0.75f;
			float initialScaleX = 0.15f;
			Vector3 scale = new Vector3(percentage < xScaleOffset ? initialScaleX : Mathf.Lerp(initialScaleX, 1.0f, (percentage - xScaleOffset) / (1.0f - xScaleOffset)), percentage, 1.0f);
			for (int i = 0; i < seedlings.Length; i++)
			{
				if (seedlings[i] != null)
				{
					seedlings[i].localScale = scale;
				}
			}
			yield return null;
		}
		Destroy(mSeedlingCarrier);
		yield return null;
	}

	private void CalculateSubSizesForMeshSize(Vector2 meshSize)
	{
		float xScale = meshSize.x / mDefaultSize.x;
		float zScale = meshSize.y / mDefaultSize.y;

		// scale affects transparency over size
		float transparencyScale = 2.0f;

		// inset of the fading out mesh
		float fadeInset = 0.15f;

		// maximum of fading out mesh
		float fadeMax = 5.0f;

		if (!mNormalMeshIsAnimated)
		{
			// The faded mesh follows a sine ease of the scale, less an inset of 0.15 times the
			// default size. With default (2,2) and mesh size (2,2): sin(π/2) - 0.3 = 0.7, times 2
			// gives 1.4.
			mNormalMeshSize.x = Mathf.Clamp01(Mathf.Sin(xScale * Mathf.PI / 2.0f) - (mDefaultSize.x * fadeInset));
			mNormalMeshSize.y = Mathf.Clamp01(Mathf.Sin(zScale * Mathf.PI / 2.0f) - (mDefaultSize.y * fadeInset));

			mNormalMeshSize.x *= mDefaultSize.x;
			mNormalMeshSize.y *= mDefaultSize.y;

			mNormalMeshSize.x = Mathf.Clamp(mNormalMeshSize.x, 0.001f, fadeMax);
			mNormalMeshSize.y = Mathf.Clamp(mNormalMeshSize.y, 0.001f, fadeMax);
		}

		if (!mTransparentMeshIsAnimated)
		{
			// The tinted mesh reaches full size at half scale. With default 2 and mesh size 0.5,
			// the scale is 0.25: sin(0.5·π/2) ≈ 0.707, times 0.65 because the scale is not above
			// 0.5, times 2 ≈ 0.92.
			mTransparentMeshSize.x = Mathf.Sin(Mathf.Clamp01(xScale * transparencyScale) * Mathf.PI / 2.0f);
			mTransparentMeshSize.y = Mathf.Sin(Mathf.Clamp01(zScale * transparencyScale) * Mathf.PI / 2.0f);
			mTransparentMeshSize.x = Mathf.Sin(Mathf.Clamp01(xScale * transparencyScale) * Mathf.PI / 2.0f);
			mTransparentMeshSize.x *= xScale > 0.5f || isBigPuddle ? 1.0f : 0.65f;
			mTransparentMeshSize.y *= zScale > 0.5f || isBigPuddle ? 1.0f : 0.65f;

			mTransparentMeshSize.x *= mDefaultSize.x;
			mTransparentMeshSize.y *= mDefaultSize.y;

			mTransparentMeshSize.x = Mathf.Clamp(mTransparentMeshSize.x, 0.001f, fadeMax);
			mTransparentMeshSize.y = Mathf.Clamp(mTransparentMeshSize.y, 0.001f, fadeMax);
		}
	}

	public void SetPuddleColor(Color color)
	{
		// The color is applied to both meshes' vertex colors the next time UpdateUVs runs.
		mPuddleColor = color;
		// force an update of the mesh
		mDirty = true;
	}

	public void OnLoad(List<System.Type> attributes)
	{
		mIsLoadedFromSavegame = true;
		// Recomputes the lookup coordinates for the saved spriteIndex, the same way
		// SetRandomSpriteIndex does.
		mNormalLookup = LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
		mTransparentLookup = LookupTextureManager.GetInstance().GetUv("puddles", transparentPuddleSprites[spriteIndex].name);
	}

	private void SetRandomSpriteIndex()
	{
		// select a stupid random
		if (GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter)
		{
			// Winter uses indices from 4 up to the end of the array and other environments use 0
			// to 3, so both sprite arrays must have entries at those indices.
			spriteIndex = Random.Range(4, normalPuddleSprites.Length);
		}
		else
		{
			spriteIndex = Random.Range(0, 4);
		}

		mNormalLookup = LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
		mTransparentLookup = LookupTextureManager.GetInstance().GetUv("puddles", transparentPuddleSprites[spriteIndex].name);
	}

	public void Reset()
	{
		// Clears every state flag so the reused puddle grows in again from zero on its next
		// SetSize.
		shadowSize = Constant.Vector3.zero;
		mIsGrowing = false;
		mIsBeingRemoved = false;
		mRemovingSeedlings = false;
		mIsLoadedFromSavegame = false;
		isBigPuddle = false;

		mDirty = true;

		SetRandomSpriteIndex();
		// If the old seedling carrier still exists, the new seedlings are added to it.
		SpawnSeedlings();

		// Reenable all SpriteRenderers for resetting
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}

		StopAllCoroutines();

		// This coroutine starts after StopAllCoroutines, so it is the only one that survives the
		// reset.
		StartCoroutine(SyncSeedlingPosition());
	}

	private IEnumerator SyncSeedlingPosition()
	{
		// Waits one frame, so the ground height is read at the transform's position as of the next
		// frame.
		yield return null;

		mSeedlingCarrier.transform.localPosition = Constant.Vector3.zero;

		List<Vector3> otherOffsets = new List<Vector3>();
		foreach (Transform t in mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform))
		{
			Vector3 offset = CalculateSeedlingPosition();

			int emergencyExit = 50;
			// Unlike SpawnSeedlings, once the 50 tries are used up the last offset is kept, so
			// every seedling still gets a position.
			while (PositionToCloseToOtherSeedling(offset, otherOffsets))
			{
				offset = CalculateSeedlingPosition();
				emergencyExit--;
				if (emergencyExit <= 0)
					break;
			}

			float seedlingOffset = 0.1f;
			offset.y = mWorldGen.GetGroundHeight(transform.position + offset) - seedlingOffset;
			otherOffsets.Add(offset);
			t.localPosition = offset;
		}
	}
}
