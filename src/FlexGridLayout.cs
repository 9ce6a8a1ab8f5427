/*
 * Lays out prefab modules on a square-cell grid whose height is a share of the UI camera's visible
 * world height. When the grid is scrollable, the modules are parented under a horizontal scroll
 * area. In that case their sprite and text materials are swapped for clipping materials, and a
 * coroutine keeps those materials fed with the scroll area's matrix. Initialize runs the steps in
 * order: size calculation, scroll area, subclass hook, module creation, fitting into the given
 * space, then material setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FlexGridLayout : MonoBehaviour {
	/// <summary>
	/// Rows and Columns are floats, so fractional counts flow straight into the cell-size and width
	/// arithmetic.
	/// </summary>
	public float Rows;
	public float Columns;

	public bool Scrollable;
	public ModulePosition[] Modules;
	/// <summary>
	/// Fraction of the screen's world height that the whole grid, padding included, takes up.
	/// </summary>
	public float HeightPercentage;
	public float MaxWidthPercentage;

	public Padding padding;
	public float borderSize = 0.1f;

	public Sprite StretchBox;
	public Sprite StretchBoxBackground;
	public Material BackgroundMaterial;

	[HideInInspector]
	public Popup popup;

	protected List<FlexGridModule> mCurrentModules = new List<FlexGridModule>();

	protected Vector2 mLayoutSize = Constant.Vector2.zero;
	/// <summary>
	/// Side length of one square cell, shared by both axes.
	/// </summary>
	protected float mModuleSize;

	protected ScrollAreaModule mScrollArea;

	// Textbutton config
	public Material TextBackgroundSmall;
	public Material TextShadowSmall;
	public Material TextBackgroundBig;
	public Material TextShadowBig;


	protected static float GetScreenWorldHeight() {
		var cam = GlobalGameObjects.UICamera;
		var top = cam.ScreenToWorldPoint(new Vector3(0f, cam.pixelHeight, 0f)).y;
		var bottom = cam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).y;
		return top - bottom;
	}

	protected static float GetScreenWorldWidth() {
		var cam = GlobalGameObjects.UICamera;
		var right = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0f, 0f)).x;
		var left = cam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).x;
		return right - left;
	}
	
	public void Initialize(FlexGridLayoutData data) {
		// CalculateSize must run first, because CreateScrollArea and InitModules read mLayoutSize
		// and mModuleSize. UpdateMaterials must come last, because it walks the modules created
		// here.
		CalculateSize();
		CreateScrollArea();
		InternalInit(data);
		InitModules();
		FitCenteredInSpace(data.center, data.size);
		UpdateMaterials();
	}
	public class FlexGridLayoutData {
		public FlexGridLayoutData(Vector3 _center, Vector3 _size) {
			center = _center;
			size = _size;
		}

		public Vector3 center {
			get;
			private set;
		}
		public Vector3 size {
			get;
			private set;
		}
	}

	protected virtual void InternalInit(FlexGridLayoutData data) {
	}

	protected void InitModules() {
		Transform parent = Scrollable ? mScrollArea.GetScrollTransform() : transform;
		
		// Scrolled content is laid out around the scroll root, whose centre is half the rows'
		// height below the top. Unscrolled content starts at the top inner edge of the layout.
		float yCenter = Scrollable ? (mModuleSize * Rows * 0.5f) : (mLayoutSize.y * 0.5f - padding.top);
		foreach (ModulePosition modulePosition in Modules) {
			GameObject newModule = Object.Instantiate(modulePosition.ModulePrefab) as GameObject;
			FlexGridModule module = newModule.GetComponent<FlexGridModule>();
			InitModule(module);
			module.InitializeModule((int)modulePosition.X, (int)modulePosition.Y, mModuleSize, mModuleSize, this, parent);
			// X starts at the left inner edge plus the column times the cell size. Y steps down
			// one cell per row. Z falls by 0.25 per row, so row 2 sits at -0.625. This overrides
			// the local position that InitializeModule set.
			newModule.transform.localPosition = new Vector3(-mLayoutSize.x * 0.5f + padding.left + modulePosition.X * mModuleSize, yCenter - (modulePosition.Y * mModuleSize),
				-0.125f + modulePosition.Y * -0.25f);
			mCurrentModules.Add(module);
		}

		// Set all childs to the correct layer
		Transform[] allTransforms = GetComponentsInChildren<Transform>();
		foreach (Transform currentTransform in allTransforms) {
			currentTransform.gameObject.layer = gameObject.layer;
		}
	}

	[System.Serializable]
	public struct ModulePosition {
		public float X;
		public float Y;
		public GameObject ModulePrefab;
	}


	[System.Serializable]
	public struct Padding {
		public float top;
		public float bottom;
		public float left;
		public float right;

		public float height {
			get {
				return top + bottom;
			}
		}
		public float width {
			get {
				return right + left;
			}
		}
	}

	protected virtual void InitModule(FlexGridModule module) {
	}

	protected void CreateScrollArea() {
		if (Scrollable) {
			GameObject scrollArea = new GameObject("ScrollRoot");
			scrollArea.transform.parent = transform;
			// Places the scroll root so that the centre of the rows' total height lines up with
			// the top inner edge minus half that height.
			scrollArea.transform.localPosition = new Vector3(0f, mLayoutSize.y * 0.5f - padding.top - mModuleSize * Rows * 0.5f, 0f);

			BoxCollider collider = scrollArea.AddComponent<BoxCollider>();
			collider.size = new Vector3(mLayoutSize.x - padding.width, mLayoutSize.y - padding.height, 0.1f);

			GameObject scrollRoot = new GameObject("ScrollArea");
			scrollRoot.transform.parent = scrollArea.transform;
			scrollRoot.transform.localPosition = Constant.Vector3.zero;

			// The horizontal scroll range is the content width minus the visible inner width. For
			// example, cell 1, 6 columns and an inner width of 4 give a range of 2.
			var scrollDimension = mModuleSize * Columns - (mLayoutSize.x - padding.width);

			scrollArea.AddComponent<ModularInputHandler>();

			mScrollArea = scrollArea.AddComponent<ScrollAreaModule>();
			mScrollArea.Init(scrollRoot.transform, ScrollAreaModule.ScrollDirection.kScrollHorizontal, 0.25f, scrollDimension, null, false);
		}
	}

	protected void CalculateSize() {
		mLayoutSize.y = GetScreenWorldHeight() * HeightPercentage;
		// Example: a world height of 10 and a HeightPercentage of 0.5 give a height of 5. Padding
		// of 1 and 2 rows leave cells of 2. Three columns plus padding width 1 then give a width
		// of 7.
		mModuleSize = (mLayoutSize.y - padding.height) / Rows;
		mLayoutSize.x = mModuleSize * Columns + padding.width;

		if (Scrollable) {
			// Only a scrollable grid is capped to MaxWidthPercentage of the screen width; the rest
			// is reached by scrolling.
			mLayoutSize.x = Mathf.Min(mLayoutSize.x, GetScreenWorldWidth() * MaxWidthPercentage);
		}
	}

	protected void UpdateMaterials() {
		if (Scrollable) {
			Dictionary<Material, Material> materialLookUp = new Dictionary<Material, Material>();
			// The clip half-width is half the inner width, and the half-height is a fixed 2.
			var clipSize = new Vector2((mLayoutSize.x - padding.width) * 0.5f, 2f);

			var fadeModifier = 20f;

			for (int i = 0; i < mCurrentModules.Count; i++) {
				var currentRenderer = mCurrentModules[i].GetComponentsInChildren<Renderer>(true);

				for (int j = 0; j < currentRenderer.Length; j++) {
					var currentMaterial = currentRenderer[j].sharedMaterial;
					// The lookup builds one replacement per distinct shared material, so renderers
					// that share a material also share its clipping version.
					if (!materialLookUp.ContainsKey(currentMaterial)) {
						Material newMaterial = null;

						switch (currentMaterial.shader.name) {
						case "Sprites/Default":
							newMaterial = new Material(ShaderID.ClippingMatrixSprite);
							break;
						case "Custom/TextGradient":
							newMaterial = new Material(ShaderID.ClippingMatrixText);
							newMaterial.SetColor(ShaderID.OutlineColor, currentRenderer[j].material.GetColor(ShaderID.OutlineColor));
							newMaterial.SetFloat(ShaderID.OutlineMin, currentRenderer[j].material.GetFloat(ShaderID.OutlineMin));
							newMaterial.SetFloat(ShaderID.OutlineMax, currentRenderer[j].material.GetFloat(ShaderID.OutlineMax));
							newMaterial.SetColor(ShaderID.MainColor, currentRenderer[j].material.GetColor(ShaderID.MainColor));
							newMaterial.SetFloat(ShaderID.EdgeMin, currentRenderer[j].material.GetFloat(ShaderID.MainMin));
							newMaterial.SetFloat(ShaderID.EdgeMax, currentRenderer[j].material.GetFloat(ShaderID.MainMax));
							break;
						default:
							Debug.LogWarning("Couldn't create clipping material for material with shader: " + currentMaterial.shader.name + "!");
							break;
						}

						if (newMaterial != null) {
							newMaterial.mainTexture = currentRenderer[j].material.mainTexture;
							newMaterial.SetFloat(ShaderID.ClippingWidth, clipSize.x);
							newMaterial.SetFloat(ShaderID.ClippingHeight, clipSize.y);
							newMaterial.SetFloat(ShaderID.FadeModifier, fadeModifier);
							newMaterial.SetFloat(ShaderID.DesaturateFromAlpha, 1f);
						}

						materialLookUp.Add(currentMaterial, newMaterial);
					}

					currentRenderer[j].sharedMaterial = materialLookUp[currentMaterial];
				}
			}

			// Only the materials that were actually created are passed to the clipping coroutine.
			StartCoroutine(UpdateClipping(materialLookUp.Values.Where(m => m != null).ToList()));
		}
	}

	/// <summary>
	/// Every frame, pushes the scroll area's world-to-local matrix to all clipping materials, but
	/// only when the matrix has changed since the last push. The loop never ends on its own and
	/// stops only with the component's coroutines.
	/// </summary>
	IEnumerator UpdateClipping(List<Material> materials) {
		var lastLocalMatrix = Matrix4x4.identity;
		var scrollTransform = mScrollArea.transform;

		while (true) {
			var localMatrix = scrollTransform.worldToLocalMatrix;
			if (localMatrix != lastLocalMatrix) {
				for (int i = 0; i < materials.Count; i++) {
					materials[i].SetMatrix(ShaderID.Matrix, localMatrix);
				}
				lastLocalMatrix = localMatrix;
			}
			yield return null;
		}
	}

	protected void FitCenteredInSpace(Vector3 center, Vector3 size) {
		transform.position = new Vector3(center.x, center.y, -1.5f);

		// The grid only ever shrinks, uniformly, to fit the given space. For example, a 7x5 layout
		// in a 3.5x5 space gets scale 0.5; a smaller layout keeps scale 1.
		float scaleX = (mLayoutSize.x > size.x ? size.x / mLayoutSize.x : 1f);
		float scaleY = (mLayoutSize.y > size.y ? size.y / mLayoutSize.y : 1f);

		transform.localScale = Constant.Vector3.one * Mathf.Min(scaleX, scaleY);

		if (Scrollable) {
			// Resets the scrolled content to its origin, then records that world position as the
			// scroll area's default.
			Transform scrollRoot = transform.Find("ScrollRoot/ScrollArea");
			scrollRoot.localPosition = Constant.Vector3.zero;

			GetComponentInChildren<ScrollAreaModule>().SetDefaultPosition(scrollRoot.position);
		}
	}

	public void TriggerModuleUpdate() {
		FlexGridModule[] modules = GetComponentsInChildren<FlexGridModule>();
		for (int i = 0; i < modules.Length; ++i) {
			modules[i].UpdateModule();
		}
	}

	void OnDrawGizmosSelected() {
		// Size is recomputed here so the gizmo matches the current inspector values in the editor.
		CalculateSize();

		float minx = transform.position.x - mLayoutSize.x * 0.5f + padding.left;
		float maxx = transform.position.x + mLayoutSize.x * 0.5f - padding.right;
		float maxy = transform.position.y + mLayoutSize.y * 0.5f - padding.top;
		float miny = transform.position.y - mLayoutSize.y * 0.5f + padding.bottom;
		float z = transform.position.z;

		Gizmos.DrawLine(new Vector3(minx, maxy, z), new Vector3(minx, miny, z)); // left
		Gizmos.DrawLine(new Vector3(minx, maxy, z), new Vector3(maxx, maxy, z)); // top
		Gizmos.DrawLine(new Vector3(maxx, maxy, z), new Vector3(maxx, miny, z)); // right
		Gizmos.DrawLine(new Vector3(minx, miny, z), new Vector3(maxx, miny, z)); // bottom

		for (int i = 1; i < Columns; ++i) {
			Gizmos.DrawLine(new Vector3(minx + mModuleSize * i, maxy, z), new Vector3(minx + mModuleSize * i, miny, z));
		}

		for (int j = 1; j < Rows; ++j) {
			Gizmos.DrawLine(new Vector3(minx, miny + mModuleSize * j, z), new Vector3(maxx, miny + mModuleSize * j, z));
		}
	}

	public void ClosePopup() {
		popup.ClosePopup();
	}

	public ScrollAreaModule GetScrollModule(){
		return mScrollArea;
	}

	/// <summary>
	/// Linear search over the created modules by the cell each one recorded. Returns null when no
	/// module occupies (x, y).
	/// </summary>
	public FlexGridModule GetModuleAtPosition(int x, int y) {
		int moduleX = 0;
		int moduleY = 0;

		for (int i = 0; i < mCurrentModules.Count; i++) {
			mCurrentModules[i].GetPositionInGrid(out moduleX, out moduleY);
			if (x == moduleX && y == moduleY) {
				return mCurrentModules[i];
			}
		}
		
		return null;
	}
}
