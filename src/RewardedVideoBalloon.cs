/*
 * Balloon that offers a resource, shown as gems, for watching a rewarded video. InitData stores
 * the amount, resource type and callback, turns off saving and spreads one bobbing gem sprite per
 * unit over the balloon. Tapping opens a popup whose confirm and cancel go to InterstitialManager.
 * InterstitialFinished then runs the stored callback. On success, DestroyBallon spawns the
 * resources. Update plays a spawn sound the first time the balloon becomes visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DarkTonic.MasterAudio;

public class RewardedVideoBalloon : BalloonModule
{

	public Sprite gemSprite;
	private int mAmount;
	private Resource mResourceType;
	private Action mCallbackConfirm;

	public PopupVideoBalloon videoPopup { get; private set; }

	[SerializeField]
	private SpriteRenderer mSpinner;

	[SerializeField]
	private SpriteRenderer mIcon; 

	private SpriteRenderer mBalloonRenderer;
	/// <summary>
	/// Set in InitData and cleared once the spawn sound has played; it is false by default, so
	/// Update never reads mBalloonRenderer before ShowGems sets it.
	/// </summary>
	private bool firstEntry;
	private GameObject mCarrier;

	public void InitData(int amount, Resource resourceType, Action callback)
	{
		this.mResourceType = resourceType;
		this.mCallbackConfirm = callback;
		this.mAmount = amount;
		this.mIcon.enabled = true;

		this.mTutorialCountdownDefault = -1.0f;
		this.mTutorialCountdown = this.mTutorialCountdownDefault;

		// Turns off the pool's save flag for this balloon.
		GetComponent<SaveGameObjectPool>().save = false;

		ShowGems(amount);

		SetMovementCountdownValues(new Vector2(5f, 10f), true);

		this.firstEntry = true;
	}
	
	protected override void ShowPopup(Vector3 screenPosition)
	{
		PopupQueue.PopupVideoBalloonParameters parameter = new PopupQueue.PopupVideoBalloonParameters();

		// One gem gets the singular texts; any other amount gets the plural text, with the amount
		// filled into its "number" parameter.
		if (mAmount == 1)
		{
			parameter.Title = galrerel.Language.Get ("T_REWARDED_VIDEO_TITLE_GEM");
			parameter.Text = galrerel.Language.Get ("T_REWARDED_VIDEO_TEXT_GEM");
		} else
		{
			parameter.Title = galrerel.Language.Get ("T_REWARDED_VIDEO_TITLE_GEMS");
			parameter.Text = galrerel.Language.GetStringWithParams ("T_REWARDED_VIDEO_TEXT_GEMS", "number", mAmount.ToString());
		}

		parameter.ShopVisibility = PopupQueue.Visibility.kHide;
		parameter.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		parameter.AddBackgroundPlane = true;
		parameter.Spinner = mSpinner.sprite;
		parameter.CallbackConfirm = GlobalGameObjects.InterstitialManager.ShowRewardedInterstitial;
		parameter.CallbackCancel = GlobalGameObjects.InterstitialManager.AbortRewardedInterstitial;

		PopupQueue.CreatePopup<PopupVideoBalloon>(parameter);
	}

	private void ShowGems(int amount)
	{			
		// Takes the first child Transform named "BalloonSprite"; with none, indexing the empty
		// array throws.
		GameObject child = gameObject.GetComponentsInChildren<Transform>().Where(x => x.name == "BalloonSprite").ToArray()[0].gameObject;	
		mBalloonRenderer = child.GetComponent<SpriteRenderer>();		
		mCarrier = new GameObject("gemCarrier");
		mCarrier.transform.parent = child.transform;
		mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
		mCarrier.transform.localRotation = Quaternion.identity;

		Bounds spriteRendererBounds = mBalloonRenderer.bounds;
		float startOffsetRadians = UnityEngine.Random.value * 2 * Mathf.PI;
		int layerId = LayerID.ExcludeFromScreenshot;
		Material balloonMaterial = GetComponentInChildren<SpriteRenderer>().sharedMaterial;
		// Holds one distinct depth per gem: for amount 3 the values {0,1,2} are handed out in
		// random order, giving z offsets 0, 0.001 and 0.002.
		List<int> depths = new List<int>(Enumerable.Range(0, amount));
		Vector2 maxItemOffset = new Vector2(spriteRendererBounds.size.x * 0.25f, spriteRendererBounds.size.y * 0.25f);
		for (int i = 0; i < amount; ++i) 
		{
			GameObject item = new GameObject("gem" + i);
			item.layer = layerId;
			item.transform.parent = mCarrier.transform;
			// 0.45 × 1.5 = 0.675 of the carrier's scale.
			item.transform.localScale = Vector3.one * 0.45f * 1.5f;
			
			SpriteRenderer spriteRenderer = item.AddComponent<SpriteRenderer>();
			spriteRenderer.sortingOrder = mBalloonRenderer.sortingOrder;
			spriteRenderer.sprite = gemSprite;
			spriteRenderer.sharedMaterial = balloonMaterial;

			// The gems are spaced evenly around a random start angle, so amount 4 puts them 90°
			// apart. A single gem gets fraction 0 and sits centred; otherwise each gem lies 0.5–1
			// of the way out to a quarter of the sprite bounds.
			float rad = (2f * Mathf.PI / amount * i) + startOffsetRadians;
			float fraction = (amount == 1) ? 0f : UnityEngine.Random.Range(0.5f, 1f);
			int randomDepth = depths[UnityEngine.Random.Range(0, depths.Count)];
			depths.Remove(randomDepth);
			item.transform.localPosition = new Vector3(fraction * maxItemOffset.x * Mathf.Sin(rad), fraction * maxItemOffset.y * Mathf.Cos(rad), 0.001f * randomDepth);
			item.transform.localRotation = Quaternion.identity;

			StartCoroutine(Helper.AnimateSinY(item, i));
		}
	}
	
	public override void DestroyBallon(bool success)
	{
		Vector3 initialPosition = transform.position;
		// Same start-position adjustment as other balloons: z is raised to at least worldMin.y + 3
		// and y is lowered by tan(π/15) times the raise.
		float yClipShouldBe = Mathf.Max(0.0f, GlobalGameObjects.WorldConstraints.worldMin.y + 3.0f - initialPosition.z);
		if (yClipShouldBe > 0)
		{
			initialPosition.z += yClipShouldBe;
			initialPosition.y -= Mathf.Tan(Mathf.PI / 15) * yClipShouldBe;
		}

		if (success)
		{
			ResourceManager.SpawnResources(mResourceType, mAmount, initialPosition, 0f);
		}

		RemoveGems();

		base.DestroyBallon(success);		
	}
	
	public void InterstitialFinished()
	{
		// Calls the callback passed to InitData.
		mCallbackConfirm();
	}

	protected override void Update()
	{
		base.Update();
		if(this.firstEntry && mBalloonRenderer.isVisible){
			MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", this.transform.position);

			this.firstEntry = false;
		}


	}

	protected void RemoveGems()
	{
        // Needs the carrier that ShowGems made.
        SpriteRenderer[] renderers = mCarrier.GetComponentsInChildren<SpriteRenderer>();
		for (int index=0; index < renderers.Length; index++)
        {
            renderers[index].enabled = false;
        }
	}
}
