/*
 * Variant of the challenge balloon that shows its reward as gem sprites floating inside the
 * balloon and opens a gem popup whose timer comes from the controller's gem challenge methods.
 * InitData repeats the base assignments, disables the read-balloon tutorial and builds one gem per
 * reward unit. DestroyBallon runs the base destroy, then hides the gems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChallengeGemBalloon : ChallengeBalloon
{
	public Sprite gemSprite;

	private GameObject mCarrier;

	public override void InitData(string identifier, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, Resource resourceType,
		int targetAmount, int resourceAmount, int expAmount, Action callbackConfirm, Action callbackRemove)
	{
		mIdentifier = identifier;
		mDescription = description;

		mIcon = icon;
		mOverlayIcon = overlayIcon;
		mOverlayColor = overlayColor;

		mResourceType = resourceType;
		mTargetAmount = targetAmount;
		mResourceAmount = resourceAmount;
		mExpAmount = expAmount;

		mCallbackConfirm = callbackConfirm;
		mCallbackRemove = callbackRemove;

		mProgress = GetComponentInChildren<CCText>();
		
		// A negative countdown never runs down in Update, and OnActivated restores this value, so
		// the tutorial stays off after reuse from the pool.
		mTutorialCountdownDefault = -1f;
		mTutorialCountdown = mTutorialCountdownDefault;

		ShowGems(resourceAmount);
	}
	
	protected override void ShowPopup(Vector3 screenPosition)
	{
		// Unlike the base popup, this one sets no remove callback and is shown even when the check
		// mark is active.
		PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters()
		{
			Headline = "T_GEM_POPUP_HEADLINE",
			Description = mDescription,
			TargetIcon = mIcon,
			OverlayIcon = mOverlayIcon,
			OverlayColor = mOverlayColor,
			TargetAmount = mTargetAmount,
			SolvedExpAmount = mExpAmount,
			SolvedResourceAmount = mResourceAmount,
			rewardIcon = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem).IconWithshadow,
			CallbackConfirm = mCallbackConfirm,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true,
			secondsLeft = GlobalGameObjects.ChallengeController.GetRemainingDurationGemChallenge(),
			secondsTotal = GlobalGameObjects.ChallengeController.GetGemChallengeDuration()
		});
	}
	
	private void ShowGems(int amount)
	{
		// Uses the first child transform named "BalloonSprite"; without one, indexing the empty
		// array throws.
		GameObject balloonSprite = gameObject.GetComponentsInChildren<Transform>().Where(x => x.name == "BalloonSprite").ToArray()[0].gameObject;
		SpriteRenderer balloonSpriteRenderer = balloonSprite.GetComponent<SpriteRenderer>();
		
		// create gem carrier and place in balloon
		mCarrier = new GameObject("gemCarrier");
		mCarrier.transform.parent = balloonSprite.transform;
		mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
		mCarrier.transform.localRotation = Constant.Quaternion.identity;

		Bounds balloonBounds = balloonSpriteRenderer.bounds;
		
		// get a random starting point for the gem spots
		float offset = Random.value * 2 * Mathf.PI;
		
		int gemLayer = LayerID.ExcludeFromScreenshot;
		Material gemMaterial = GetComponentInChildren<SpriteRenderer>().sharedMaterial;
		
		// create indexList in order to further randomize the positions
		List<int> indexList = new List<int>(Enumerable.Range(0, amount));
		// The ellipse radii are a quarter of the sprite's world-space bounds, applied as local
		// offsets under the carrier.
		Vector2 ellipsis = new Vector2(balloonBounds.size.x * 0.25f, balloonBounds.size.y * 0.25f);
		for (int i=0; i<amount; i++)
		{
			GameObject gemObject = new GameObject("gem" + i);
			gemObject.layer = gemLayer;
			gemObject.transform.parent = mCarrier.transform;
			gemObject.transform.localScale = Constant.Vector3.one * 0.45f * 1.5f;
			var renderer = gemObject.AddComponent<SpriteRenderer>();
			renderer.sortingOrder = balloonSpriteRenderer.sortingOrder;
			renderer.sprite = gemSprite; 
			renderer.sharedMaterial = gemMaterial;

			// Gems are evenly spaced around the ellipse (4 gems: π/2 apart) at 0.5 to 1 of the
			// radii; a single gem sits at the centre.
			float angle = ( (Mathf.PI*2) / amount ) * i + offset;
			float distance = (amount == 1 ? 0 : Random.Range(0.5f, 1.0f));
			int randomIndex = indexList[Random.Range(0, indexList.Count)];
			indexList.Remove(randomIndex);
			
			gemObject.transform.localPosition = new Vector3(distance * ellipsis.x * Mathf.Sin(angle),
			                                                distance * ellipsis.y * Mathf.Cos(angle),
			                                                0.001f * randomIndex);
			gemObject.transform.localRotation = Constant.Quaternion.identity;
			
			// Each gem gets its own bobbing coroutine, passed its index.
			StartCoroutine(Helper.AnimateSinY(gemObject, i));
		}
	}
	
	public override void DestroyBallon(bool success)
	{
		// The base destroy runs first, then the gems are hidden.
		base.DestroyBallon(success);
		
		RemoveGems();
	}
	
	/// <summary>
	/// Hides the gems rather than destroying them; they go with the balloon object. Requires
	/// InitData to have run, since mCarrier is created there.
	/// </summary>
	public void RemoveGems()
	{		
		SpriteRenderer[] sprites = mCarrier.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].enabled = false;
		}
	}
}
