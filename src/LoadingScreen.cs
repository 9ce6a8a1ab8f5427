/*
 * Builds and animates a loading screen. Start copies the text materials and creates the title,
 * progress bar and hint at zero scale. It also places a cloud prefab and a background prefab
 * matched to the current environment under root. StartFadeIn clears the white overlay, and
 * StartAnimation triggers the prefabs' animators and pops the three UI pieces in with staggered
 * bounce scaling; both return a time the caller can wait on. During loading, SetProgress drives
 * the bar and may swap the hint. FadeOutScreen shrinks the pieces, zooms the camera and whitens
 * the overlay, and Remove tears everything down. Start must have run before any other public
 * method, since they all use the objects it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{	
	/// <summary>
	/// None means no category has been picked yet. CreateHint picks Hint or Fun once and keeps it
	/// for every later hint, so one screen never mixes the two key lists.
	/// </summary>
	enum HintType {
		None = 0,
		Hint,
		Fun
	}

	/// <summary>
	/// Time of the last hint swap. Start sets it 1.5 seconds in the future, so the first swap comes
	/// no sooner than 7.5 seconds after Start.
	/// </summary>
	private DateTime mLastHintTime;
	private HintType mHintType;
	/// <summary>
	/// Set by FadeOutScreen so that UpdateHintText stops replacing the hint while it is being
	/// scaled away.
	/// </summary>
	private bool mFadeOutStarted;

	[Header("Scene Settings")]
	public Camera loadingCamera;

	[Serializable]
	public class ResourceData
	{
		/// <summary>
		/// Matched against the highlighted environment in GetLoadingGraphicData; entries set to
		/// kUndefined serve as the fallback pool.
		/// </summary>
		public Environments environment;
		[FolderContents("Assets/Resources/Prefabs/Loading", false, new string[] { ".prefab" })]
		public string resourceName = string.Empty;
		/// <summary>
		/// Local position under root. For a background entry, this value is also used to cancel the
		/// offset of its child named Background.
		/// </summary>
		public Vector3 position = Constant.Vector3.zero;
	}

	public GameObject root;
	public GameObject overlay;
	public ResourceData clouds;
	public ResourceData[] loadingGraphics;

	[Header("Title Settings")]
	public Material loadingTextMaterial;

	[Header("Progressbar Settings")]
	public Sprite progressbarFrontA;
	public Sprite progressbarFrontB;
	public Sprite progressbarBack;
	public Material progressBarMaterial;

	[Header("Hint Settings")]
	public Sprite hintBackground;
	public Material hintTextMaterial;

	private GameObject mClouds;
	private GameObject mActiveBackground;
	private GameObject mTitle;
	private GameObject mHint;
	private ProgressBar mProgressbar;
	private Material mOverlayMaterial;

	// Use this for initialization
	void Start()
	{
		// Copies the assigned materials so that setting their texture does not change the shared
		// assets.
		loadingTextMaterial = new Material(loadingTextMaterial);
		loadingTextMaterial.mainTexture = BitmapManager.bigTextDistanceMap;

		hintTextMaterial = new Material(hintTextMaterial);
		hintTextMaterial.mainTexture = BitmapManager.bigTextDistanceMap;

		// Renderer.material returns an instance owned by this renderer, so recoloring the overlay
		// leaves other users of the asset alone.
		mOverlayMaterial = overlay.GetComponent<Renderer>().material;
		// Starts as opaque white, covering the scene until FadeInScreen lowers the alpha.
		mOverlayMaterial.color = new Color(1f, 1f, 1f, 1f);

		float titleHeight = 0.225f;
		mTitle = CreateTitle(titleHeight);
		// Centered horizontally, 90% up the screen. The negated camera z is passed as depth, so
		// the point lands on the world z = 0 plane when the camera sits at negative z.
		mTitle.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.9f, -loadingCamera.transform.position.z));
		mTitle.transform.localScale = Constant.Vector3.zero;

		float progressbarHeight = 0.11f;
		float progressbarPadding = 0.12f;
		mProgressbar = CreateProgressbar(progressbarHeight);
		// Puts the bar below the title by half of each height plus the padding: 0.225 / 2 + 0.11 /
		// 2 + 0.12 = 0.2875 world units.
		mProgressbar.transform.position = mTitle.transform.position - new Vector3(0f, titleHeight * 0.5f + progressbarHeight * 0.5f + progressbarPadding, 0f);
		mProgressbar.transform.localScale = Constant.Vector3.zero;

		mHint = CreateHint();
		mHint.transform.localScale = Constant.Vector3.zero;

		mLastHintTime = DateTime.Now.AddSeconds(1.5f);

		// create lands
		mClouds = Instantiate(Resources.Load<GameObject>(this.clouds.resourceName));
		mClouds.transform.parent = root.transform;
		mClouds.transform.localPosition = this.clouds.position;

		ResourceData currentLoadingGraphicData = GetLoadingGraphicData();
		mActiveBackground = Instantiate(Resources.Load<GameObject>(currentLoadingGraphicData.resourceName));
		mActiveBackground.transform.parent = root.transform;
		mActiveBackground.transform.localPosition = currentLoadingGraphicData.position;

		// if the active background prefab contains a background
		// move it to the correct position, because its possible that the prefab is scaled 
		// and the background moves with the scale
		Transform backgroundTransform = mActiveBackground.transform.Find("Background");
		if(backgroundTransform != null) {
			// Example: with position (2, 1) and prefab scale (2, 2), the child's local position
			// becomes (-1, -0.5). That is (-2, -1) once scaled, which cancels the prefab's offset
			// and leaves the background at root's origin.
			Vector2 inverseLocalScale = new Vector2(1f / mActiveBackground.transform.localScale.x, 1f / mActiveBackground.transform.localScale.y);
			backgroundTransform.localPosition = new Vector3(-currentLoadingGraphicData.position.x * inverseLocalScale.x, -currentLoadingGraphicData.position.y * inverseLocalScale.y, backgroundTransform.localPosition.z);
		}

		GoogleAnalyticsHandler.LogView("LOADING_SCENE");
	}

	/// <summary>
	/// Returns a root holding the localized text and two shadow clones. The text is scaled so that
	/// its mesh is exactly height units tall; Start positions the returned root and the fade
	/// coroutines scale it.
	/// </summary>
	GameObject CreateTitle(float height)
	{
		GameObject rootObject = new GameObject("LoadingTextRoot");
		rootObject.transform.parent = root.transform;

		GameObject titleObject = new GameObject("LoadingText");
		titleObject.transform.parent = rootObject.transform;
		titleObject.transform.localPosition = Constant.Vector3.zero;

		CCText text = Helper.CreateText(titleObject, loadingTextMaterial, Language.Get("T_LOADING"));
		text.GetComponent<Renderer>().sharedMaterial = loadingTextMaterial;
		text.Font = BitmapManager.bigTextFont;
		// Bounds are recalculated after the font change so that the height used for scaling
		// matches the new glyphs.
		text.mesh.RecalculateBounds();
		// Example: a mesh 0.9 units tall with height 0.225 gets a scale of 0.25.
		text.transform.localScale = Constant.Vector3.one * (height / text.mesh.bounds.size.y);

		// The shadows are cloned from the already scaled text, so they share its mesh and size.
		// One is dark blue 0.01 below, the other faint black 0.03 below.
		GameObject tShadow = CreateTextShadow(titleObject, loadingTextMaterial, new Vector3(0f, -0.010f, 0f), new Color(20f / 255f, 32f / 255f, 80f / 255f));
		GameObject tcShadow = CreateTextShadow(titleObject, loadingTextMaterial, new Vector3(0f, -0.030f, 0.01f), new Color(0f * 255f / 255f, 0f * 255f / 255f, 0f * 255f / 255f, 0.15f));
		// Reparenting under the text object makes both shadows move and scale with it.
		tShadow.transform.parent = titleObject.transform;
		tcShadow.transform.parent = titleObject.transform;

		return rootObject;
	}

	/// <summary>
	/// Clones source next to itself under the same parent. Only offset's x and y are applied; z is
	/// always pushed 0.02 further back so the copy draws behind. The copy gets its own material, so
	/// tinting it leaves the source text unchanged, and with no color it keeps the source colors.
	/// </summary>
	GameObject CreateTextShadow(GameObject root, Material material, Vector3 offset, Color? color = null)
	{
		GameObject titleShadowObject = Instantiate(root);
		titleShadowObject.name = root.name + "_Shadow";
		titleShadowObject.transform.parent = root.transform.parent;
		titleShadowObject.transform.position = new Vector3(root.transform.position.x + offset.x, root.transform.position.y + offset.y, root.transform.position.z + 0.02f);

		Renderer renderer = titleShadowObject.GetComponent<Renderer>();
		renderer.sharedMaterial = new Material(material);
		if (renderer != null && renderer.sharedMaterial != null && color != null)
		{
			// Fill and outline take the same color, so the shadow reads as one flat shape.
			renderer.sharedMaterial.SetColor(ShaderID.MainColor, color.Value);
			renderer.sharedMaterial.SetColor(ShaderID.OutlineColor, color.Value);
		}
		return titleShadowObject;
	}

	ProgressBar CreateProgressbar(float height)
	{
		// Aspect ratio of the back sprite. A 4:1 sprite gives 4, so with height 0.11 the bar is
		// 0.44 wide.
		float width = (progressbarBack.bounds.size.x / progressbarBack.bounds.size.y);

		ProgressBar progressbar = ProgressBar.Create(Constant.Vector3.zero, new Vector3(height * width, height, 0.1f), progressbarBack, progressbarFrontA, progressbarFrontB, 0f, 1f, 0f, progressBarMaterial);
		progressbar.transform.parent = root.transform;

		return progressbar;
	}

	GameObject CreateHint()
	{
		float maxHeight = 0.2f;
		// orthographicSize is half the view height, so twice it times the aspect ratio is the
		// visible width. Size 5 on a 16:9 screen gives about 17.8 units.
		float maxWidth = loadingCamera.orthographicSize * 2f * ((float)Screen.width / Screen.height);

		GameObject rootObject = new GameObject("HintRoot");
		rootObject.transform.parent = root.transform;

		GameObject hintObject = new GameObject("HintText");

		string hintKey = string.Empty;
		
		if (mHintType == HintType.None) {
			// Players whose game was not loaded from a savegame always get Fun hints; the rest get
			// Fun with a 25% chance.
			if (UnityEngine.Random.value < 0.25f || !SaveGameManager.loadedFromSavegame) {
				mHintType = HintType.Fun;
			} else {
				mHintType = HintType.Hint;
			}
		}
		
		if (mHintType == HintType.Hint) {
			hintKey = Helper.Choose<string>(new string[]{
				"T_LOADING_HINT_01",
				"T_LOADING_HINT_02",
				"T_LOADING_HINT_03",
				"T_LOADING_HINT_04",
				"T_LOADING_HINT_05",
				"T_LOADING_HINT_06",
				"T_LOADING_HINT_07",
				"T_LOADING_HINT_08",
				"T_LOADING_HINT_09",
				"T_LOADING_HINT_10",
				"T_LOADING_HINT_11",
				"T_LOADING_HINT_12",
				"T_LOADING_HINT_13"
			});
		} else {
			hintKey = Helper.Choose<string>(new string[]{
				"T_FIRST_LOADING_HINT_01",
				"T_FIRST_LOADING_HINT_02",
				"T_FIRST_LOADING_HINT_03",
				"T_FIRST_LOADING_HINT_04",
				"T_FIRST_LOADING_HINT_05",
				"T_FIRST_LOADING_HINT_06",
				"T_FIRST_LOADING_HINT_07",
				"T_FIRST_LOADING_HINT_08",
				"T_FIRST_LOADING_HINT_09"
			});
		}
		
		CCText text = Helper.CreateText(hintObject, hintTextMaterial, Language.Get(hintKey));
		text.GetComponent<Renderer>().sharedMaterial = hintTextMaterial;
		text.Font = BitmapManager.bigTextFont;
		Popup.FitTextBoxInSpace(text, maxWidth * 0.9f, maxHeight, 0.11f);
		
		// The box spans the full visible width and is 0.1 taller than the fitted text. Shifting it
		// by minus half its size centers it on the root.
		StretchBox background = new StretchBox(maxWidth, text.GetComponent<Renderer>().bounds.size.y + 0.1f, 0.2f, hintBackground, progressBarMaterial, true);
		background.gameObject.transform.parent = rootObject.transform;
		background.gameObject.transform.localPosition = new Vector3(-background.width * 0.5f, -background.height * 0.5f, 0f);

		text.transform.parent = rootObject.transform;
		// Slightly above center and 0.1 in front of the background.
		text.transform.localPosition = new Vector3(0f, 0.015f, -0.1f);

		// The text object was already moved under rootObject, so this shadow clone lands there as
		// well.
		CreateTextShadow(hintObject, hintTextMaterial, new Vector3(0f, -0.01f, 0f), new Color(0f * 255f / 255f, 0f * 255f / 255f, 0f * 255f / 255f, 0.15f));

		rootObject.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.12f, -loadingCamera.transform.position.z));
		return rootObject;
	}

	/// <summary>
	/// Title, hint and bar pop in at 1.2, 1.4 and 1.9 seconds. The last one ends at 1.9 + 0.33 =
	/// 2.23 s, inside the returned 2.75 s wait.
	/// </summary>
	public float StartAnimation()
	{
		mClouds.GetComponent<Animator>().SetTrigger("Start");
		mActiveBackground.GetComponent<Animator>().SetTrigger("Start");

		StartCoroutine(FadeIn(mTitle, 1.2f, 0.33f, 0.15f, true, true));

		// The hint grows only in height and keeps its full width throughout.
		StartCoroutine(FadeIn(mHint, 1.4f, 0.33f, 0.15f, false, true));

		StartCoroutine(FadeIn(mProgressbar.gameObject, 1.9f, 0.33f, 0.15f, true, true));

		return 2.75f;
	}
	
	/// <summary>
	/// Picks at random among entries tagged with the highlighted environment, then among kUndefined
	/// ones, then among all. Example: entries [kWinter, kUndefined, kUndefined] outside winter
	/// yield index 1 or 2. loadingGraphics must not be empty.
	/// </summary>
	ResourceData GetLoadingGraphicData()
	{
		Environments curEnvironment = EnvironmentsManager.GetHighlightedEnvironment();
		List<int> indexList = new List<int>();

		// generate a list of the background graphics available for the current environment
		for (int i = 0; i < loadingGraphics.Length; i++) {
			if(loadingGraphics[i].environment == curEnvironment) {
				indexList.Add(i);
			}
		}

		// if we are in a normal environment, we have no list of possible background graphics yet
		// so we add all background graphics marked as kUndefined
		if(indexList.Count == 0) {
			for (int i = 0; i < loadingGraphics.Length; i++) {
				if(loadingGraphics[i].environment == Environments.kUndefined) {
					indexList.Add(i);
				}
			}

			// if we havent found a background graphic at all, so the list is still empty
			// we just take all background graphics into the list
			if(indexList.Count == 0) {
				for (int i = 0; i < loadingGraphics.Length; i++) {
					indexList.Add(i);
				}
			}
		}

		// Integer Random.Range excludes its upper bound, so every collected index can be drawn.
		int randomIndex = UnityEngine.Random.Range(0, indexList.Count);
		return loadingGraphics[indexList[randomIndex]];
	}

	/// <summary>
	/// Returns only the fade length. The coroutine also waits two frames and 0.3 s before it and
	/// 0.25 s after it.
	/// </summary>
	public float StartFadeIn()
	{
		StartCoroutine(FadeInScreen(0.75f));
		return 0.75f;
	}
	
	/// <summary>
	/// Over the first 80% of duration, a quarter sine rises from 0 to 1 + overshoot; the last 20%
	/// eases back to 1 with a cosine. Example with overshoot 0.15: progress 0.4 gives sin(pi/4) *
	/// 1.15 ≈ 0.81, and progress 0.8 peaks at 1.15.
	/// </summary>
	IEnumerator FadeIn(GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY)
	{
		// Zeroed before the delay so the target stays hidden while waiting.
		target.transform.localScale = Constant.Vector3.zero;
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		float t = 0f;
		float bounce = 0.8f;
		while(t < duration) {
			t += RealTimesystem.RealDeltaTime;
			
			float progress = t / duration;
			
			float value = 0f;
			if(progress < bounce) {
				value = Mathf.Sin((progress / bounce) * (Mathf.PI * 0.5f)) * (1f + overshoot);
			} else {
				value = 1f + Mathf.Cos(((progress - bounce) / (1f - bounce)) * (Mathf.PI * 0.5f)) * overshoot;
			}
			
			target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);
			yield return null;
		}

		// The last step can pass the duration and push the curve slightly below 1, so the scale is
		// snapped to exactly 1.
		target.transform.localScale = Constant.Vector3.one;
	}
	
	/// <summary>
	/// The mirror of FadeIn. It swells to 1 + overshoot during the first 20%, then falls along a
	/// cosine to 0 and ends at zero scale.
	/// </summary>
	IEnumerator FadeOut(GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY)
	{
		target.transform.localScale = Constant.Vector3.one;
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
		
		float t = 0f;
		float bounce = 0.2f;
		while(t < duration) {
			t += RealTimesystem.RealDeltaTime;
			
			float progress = t / duration;
			
			float value = 0f;
			if(progress < bounce) {
				value = 1f + Mathf.Sin((progress / bounce) * (Mathf.PI * 0.5f)) * overshoot;
			} else {
				value = Mathf.Cos(((progress - bounce) / (1f - bounce)) * (Mathf.PI * 0.5f)) * (1f + overshoot);
			}
			
			target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);
			yield return null;
		}
		
		target.transform.localScale = Constant.Vector3.zero;
	}

	/// <summary>
	/// After two frames and 0.3 s, alpha follows 1 - value, with value = 1 - cos(pi * p / 2) easing
	/// in from 0 to 1. At p = 0.5 the value is about 0.29, giving alpha 0.71.
	/// </summary>
	public IEnumerator FadeInScreen(float duration)
	{
		float t = 0f;
		
		yield return null;
		yield return null;
		yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));
		
		t = 0f;
		while (t < duration) {
			// Clamped so that the last frame lands exactly on full transparency.
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
			
			float percentage = t / duration;
			float value = 1f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);
			mOverlayMaterial.color = new Color(1f, 1f, 1f, 1f - value);
			
			yield return null;
		}

		yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
	}

	/// <summary>
	/// Sets mFadeOutStarted at once so no new hint appears. It then starts the shrink of the title,
	/// hint and bar at 0, 0.15 and 0.5 s without waiting for them. After 0.3 s, the camera zooms to
	/// a quarter of its size while the overlay turns opaque with the same ease-in curve.
	/// </summary>
	public IEnumerator FadeOutScreen(float duration)
	{
		mFadeOutStarted = true;
		
		float t = 0f;
		
		// Captured once so the lerp runs from a fixed start, for example from 5 down to 1.25.
		float cameraSize = loadingCamera.orthographicSize;
		
		yield return null;
		yield return null;

		StartCoroutine(FadeOut(mTitle, 0f, 0.33f, 0.15f, true, true));
		
		StartCoroutine(FadeOut(mHint, 0.15f, 0.33f, 0.15f, false, true));
		
		StartCoroutine(FadeOut(mProgressbar.gameObject, 0.5f, 0.33f, 0.15f, true, true));
		
		yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));
		
		t = 0f;
		while (t < duration) {
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
			
			float percentage = t / duration;
			float value = 1f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);
			
			loadingCamera.orthographicSize = Mathf.Lerp(cameraSize, cameraSize * 0.25f, value);
			mOverlayMaterial.color = new Color(1f, 1f, 1f, value);
			
			yield return null;
		}

		yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
	}

	/// <summary>
	/// Swaps only between 10% and 95% progress, never after fade-out has begun, and at most once
	/// per 6 seconds. The new hint keeps the first chosen type and appears at full scale without
	/// animation.
	/// </summary>
	void UpdateHintText(float progress)
	{
		if (progress > 0.1f && progress < 0.95f && !mFadeOutStarted) {
			if((mLastHintTime.AddSeconds(6f) < DateTime.Now)) {
				if(mHint != null) {
					Destroy(mHint);
				}

				mHint = CreateHint();
				mLastHintTime = DateTime.Now;
			}
		}
	}

	/// <summary>
	/// Hint rotation is checked only here, so the hint stays the same whenever progress is not
	/// reported.
	/// </summary>
	public void SetProgress(float progress)
	{
		mProgressbar.SetValue(progress);
		UpdateHintText(progress);
	}
	
	public float GetProgress()
	{
		return mProgressbar.value;
	}

	/// <summary>
	/// Every created object sits under root, so this one call removes them all. Destroying this
	/// component also stops its coroutines, and unused assets are then unloaded.
	/// </summary>
	public void Remove()
	{
		Destroy(root);
		Destroy(loadingCamera.gameObject);
		Destroy(this);
		Resources.UnloadUnusedAssets();
	}
}
