/*
 * Shows a logo sequence before the loading scene. Start registers as a delegate with both
 * managers, then shows the DefaultModule if it exists and otherwise continues at once. Play or an
 * available expansion file starts Loading, which moves a target alpha for the overlay that Update
 * eases toward and finally loads LoadingScene. After the sequence starts, a click or touch jumps
 * straight to that scene.
 */
using UnityEngine;
using System.Collections;
using miberen;
using galrerel;

public class MoreGames : MonoBehaviour, ExpansionFileManager.Delegate, MoreGamesManager.Delegate
{
	[SerializeField]
	private Renderer mOverlay;
	[SerializeField]
	private SpriteRenderer mLogoTalriTia;
	[SerializeField]
	private SpriteRenderer mLogoUnity;

	public static bool FORCE_SKIP_EXPANSION_FILE;

	private bool mMoreGamesFinished;
	private float mTargetAlpha = 1;
	private float mCurrentAlpha = 1;

	/// <summary>
	/// Static, so plugin startup and the sleep timeout run once per process even when this
	/// component is created again.
	/// </summary>
	private static bool initialized = false;
	void Awake()
	{
		// make sure that Awake is executed just once
		if(initialized)
			return;

		initialized = true;

		PluginRegistry.Startup();
		PluginRegistry.DumpRegistry();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start()
	{
		MoreGamesManager.Instance.AddDelegate(this);
		MoreGamesManager.Instance.Init();
		ExpansionFileManager.Instance.AddDelegate(this);
		ExpansionFileManager.Instance.Init();
		var moreGamesModule = MoreGamesManager.Instance.GetModule("DefaultModule");
		if (moreGamesModule != null)
		{
			MoreGamesManager.Instance.DisplayMoreGames("DefaultModule");
		}
		else
		{
			OnPlayButtonClicked("DefaultModule");
		}
	}

	void Update()
	{
		if (mMoreGamesFinished) {
			if(Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				this.StopAllCoroutines();
				SceneManager.LoadScene("LoadingScene");
				return;
			}
		}

		// Alpha moves one unit per real second, so a full fade takes about one second of each 1.75
		// s wait in Loading.
		if(Mathf.Abs(mTargetAlpha - mCurrentAlpha) <= 0.005f) {
			return;
		}
		
		if(mTargetAlpha == 0f) {
			mCurrentAlpha -= RealTimesystem.RealDeltaTime;
			mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
		} else {
			mCurrentAlpha += RealTimesystem.RealDeltaTime;
			mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
		}
	}

	#region ExpansionFileManager.Delegate implementation
	public void OnPlayButtonClicked(string moduleIdentifier)
	{
		// When the flag is set the sequence starts immediately; otherwise it is started by
		// OnExpansionFileAvailable.
		if (FORCE_SKIP_EXPANSION_FILE) {
			StartCoroutine (Loading ());
		} else {
			ExpansionFileManager.Instance.CheckForExpansionFiles ();
		}
	}
	
	public void OnExpansionFileAvailable(string moduleIdentifier)
	{
		StartCoroutine(Loading());
	}
	#endregion

	/// <summary>
	/// Sets mMoreGamesFinished first, so input can end the sequence early from here on. The logo
	/// swap happens only after the overlay is back at full alpha.
	/// </summary>
	IEnumerator Loading()
	{
		mMoreGamesFinished = true;
		yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));
		FadeOut();
		yield return StartCoroutine(Helper.WaitForRealSeconds(1.75f));

		FadeIn();
		yield return StartCoroutine(Helper.WaitForRealSeconds(1.5f));

		Hide(mLogoTalriTia);
		Show(mLogoUnity);

		FadeOut();
		yield return StartCoroutine(Helper.WaitForRealSeconds(1.75f));

		FadeIn();
		yield return StartCoroutine(Helper.WaitForRealSeconds(1f));

		SceneManager.LoadScene("LoadingScene");
	}

	void FadeIn()
	{
		mCurrentAlpha = 0f;
		mTargetAlpha = 1f;
	}

	void FadeOut()
	{
		mCurrentAlpha = 1f;
		mTargetAlpha = 0f;
	}

	void Show(SpriteRenderer target)
	{
		target.color = new Vector4(target.color.r, target.color.g, target.color.b, 1f);
	}
	
	void Hide(SpriteRenderer target)
	{
		target.color = new Vector4(target.color.r, target.color.g, target.color.b, 0f);
	}
}
