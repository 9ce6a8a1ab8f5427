/*
 * Balloon for an item-reward challenge. InitData stores the challenge data and hangs one bobbing
 * reward icon under the balloon sprite. Tapping opens the challenge popup with its reward and
 * timer. OnProgress shows the percentage text until the challenge is complete, then the check
 * mark. On success, DestroyBallon spawns boosted XP and flies the reward icon to the shop chest,
 * which adds the charges when it lands. After loading, the balloon waits for the save system and
 * then rebuilds itself from the controller's current item quest.
 */
using UnityEngine;
using System.Collections;
using System;

public class ChallengeItemBalloon : ChallengeBalloon
{
	[SerializeField]
	private GameObject mBalloon;

	protected int mItemAmount;
	private GameObject mCarrier;
	protected ItemEnum mItemType = ItemEnum.PlaceHolder;

	/// <summary>
	/// If mBalloon is null only the data is stored, no carrier is made, and RemoveItems later
	/// returns early.
	/// </summary>
	public virtual void InitData(string identifier, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, ItemEnum itemType, int targetAmount, int itemAmount, int expAmount, Action callbackConfirm, Action callbackRemove)
	{
		mIdentifier = identifier;
		mDescription = description;
		mIcon = icon;
		mOverlayIcon = overlayIcon;
		mOverlayColor = overlayColor;
		mItemType = itemType;
		mTargetAmount = targetAmount;
		mItemAmount = itemAmount;
		mExpAmount = expAmount;
		mCallbackConfirm = callbackConfirm;
		mCallbackRemove = callbackRemove;

		mProgress = GetComponentInChildren<CCText>();

		if (mBalloon != null) 
		{
			SpriteRenderer spriteRenderer = mBalloon.GetComponent<SpriteRenderer>();
			// The carrier is parented to the balloon sprite, so the icon moves with the balloon
			// and RemoveItems can find it.
			mCarrier = new GameObject("itemCarrier");
			mCarrier.transform.parent = mBalloon.transform;
			mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
			mCarrier.transform.localRotation = Quaternion.identity;

			Bounds spriteRendererBounds = spriteRenderer.bounds;
			float startOffsetRadians = UnityEngine.Random.value * 2 * Mathf.PI;
			Material balloonMaterial = GetComponentInChildren<SpriteRenderer>().sharedMaterial;
			Vector2 maxItemOffset = new Vector2(spriteRendererBounds.size.x * 0.25f, spriteRendererBounds.size.y * 0.25f);
			ShopItem shopItem = ShopItemHolder.GetInstance().GetItem(mItemType);

			// The icon is created on the ExcludeFromScreenshot layer.
			GameObject item = shopItem.SupplyIcon(LayerID.ExcludeFromScreenshot);
			item.transform.parent = mCarrier.transform;
			item.transform.localScale = Vector3.one * 0.5f;
			
			Renderer[] itemRenderers = item.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer r in itemRenderers) 
			{
				// Every renderer in the icon, inactive ones included, is moved to the cloud
				// sorting layer and order.
				r.sortingLayerName = Cloud.CloudMaster.SORTING_LAYER_CLOUD_NAME;
				r.sortingOrder = Cloud.CloudMaster.SORTING_LAYER_CLOUD_ORDER;
			}

			float rad = startOffsetRadians;
			float fraction = 0f;
			// With fraction 0 both sine and cosine terms are zero, so the single icon sits at the
			// carrier's origin whatever the random angle is.
			item.transform.localPosition = new Vector3(fraction * maxItemOffset.x * Mathf.Sin(rad), fraction * maxItemOffset.y * Mathf.Cos(rad), 0f);
			item.transform.localRotation = Quaternion.identity;

			StartCoroutine(Helper.AnimateSinY(item, 0));
		}
	}

	protected override void ShowPopup(Vector3 screenPosition)
	{
		// Once the check mark is showing, the challenge is done and tapping opens nothing.
		if (checkMark != null && checkMark.activeSelf)
		{
			return;
		}

		PopupQueue.PopupChallengeParameters parameter = new PopupQueue.PopupChallengeParameters();
		parameter.Headline = "T_CHALLENGE_HEADLINE";
		parameter.Description = mDescription;
		parameter.TargetIcon = mIcon;
		parameter.OverlayIcon = mOverlayIcon;
		parameter.OverlayColor = mOverlayColor;
		parameter.TargetAmount = mTargetAmount;
		parameter.SolvedExpAmount = mExpAmount;

		ShopItem shopItem = ShopItemHolder.GetInstance().GetItem(mItemType);
		// Reward fields stay unset when the item type has no ShopItem.
		if (shopItem != null)
		{
			parameter.SolvedResourceAmount = mItemAmount;
			parameter.rewardIcon = shopItem.icon;
			parameter.rewardOverlayIcon = shopItem.overlayImage;
			parameter.rewardOverlayColor = shopItem.overlayColor;
		}
		parameter.CallbackConfirm = mCallbackConfirm;
		parameter.CallbackRemove = mCallbackRemove;
		parameter.ShopVisibility = PopupQueue.Visibility.kHide;
		parameter.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		parameter.AddBackgroundPlane = true;

		// mIdentifier is resolved as a type name; if no challenge matches it, the timer fields are
		// left at their defaults.
		Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(Type.GetType(mIdentifier));
		if (challenge != null)
		{
			parameter.secondsLeft = challenge.GetSecondsLeft();
			parameter.secondsTotal = challenge.GetDuration();
		}

		PopupQueue.CreatePopup<PopupChallenge>(parameter);
	}
	
	public void OnProgress(float absoluteProgress)
	{
		// Progress is a fraction: 0.456 shows "46 %", and 1 or more hides the text and shows the
		// check mark.
		if (absoluteProgress >= 1f)
		{
			checkMark.SetActive(true);
			mProgress.gameObject.SetActive(false);
		}
		else
		{
			mProgress.Text = string.Format("{0:0} %", absoluteProgress * 100);
		}
	}

	public void GetRewards(out ItemEnum itemType, out int itemAmount, out int expAmount)
	{
		itemType = mItemType;
		itemAmount = mItemAmount;
		expAmount = mExpAmount;
	}

	public override void DestroyBallon(bool success)
	{
		Vector3 initialPosition = transform.position;
		// Pushes the effect start forward when z lies below worldMin.y + 3: with worldMin.y 0 and
		// z 1, z becomes 3 and y drops by tan(π/15)·2 ≈ 0.43.
		float yClipShouldBe = Mathf.Max(0.0f, GlobalGameObjects.WorldConstraints.worldMin.y + 3.0f - initialPosition.z);
		if (yClipShouldBe > 0)
		{
			initialPosition.z += yClipShouldBe;
			initialPosition.y -= Mathf.Tan(Mathf.PI / 15) * yClipShouldBe;
		}

		if (success)
		{
			ShopItem shopItem = ShopItemHolder.GetInstance().GetItem(mItemType);
			ExpBubbles.Spawn(GlobalGameObjects.XpBoostManager.GetBoostedExperience(mExpAmount), initialPosition);

			GameObject item = shopItem.SupplyIcon(LayerID.ExcludeFromScreenshot);
			item.transform.localPosition = initialPosition;
			item.transform.localScale = Vector3.one * 0.5f;
			item.transform.localEulerAngles = new Vector3(12, 0, 0);
			
			FlyTowardsScreenPosition flyComponent = item.AddComponent<FlyTowardsScreenPosition>();
			flyComponent.Init(GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ShopHud.GetChest().transform.position));
			// Charges are only added when the flying icon arrives, not when the balloon pops.
			flyComponent.arriveCallback = () => { shopItem.AddCharges(mItemAmount); };
		}

        // Hides the floating icon before the base class destroys the balloon.
        RemoveItems();

		base.DestroyBallon(success);
	}

	public void RemoveItems()
	{
		if (mCarrier == null)
		{
			return;
		}
        // Renderers are only disabled, not destroyed.
        SpriteRenderer[] renderers = mCarrier.GetComponentsInChildren<SpriteRenderer>();
        for (int index = 0; index < renderers.Length; index++)
        {
            renderers[index].enabled = false;
        }
	}

	public override void GrantRewardsInstantly()
	{
		// The reward is granted without animation, and the XP is added without the boost that
		// DestroyBallon applies.
		ShopItemHolder.GetInstance().GetItem(mItemType).AddCharges(mItemAmount, true);
		GlobalGameObjects.PlayerStats.Experience += mExpAmount;
	}
	
	#region SaveGame
	public override void OnLoad(System.Collections.Generic.List<Type> attributes)
	{
		StartCoroutine(LoadDelayed(attributes));
	}

	IEnumerator LoadDelayed(System.Collections.Generic.List<Type> attributes)
	{
		// Checks once per frame until the save game has finished loading.
		while (!GlobalGameObjects.SaveGameManager.FinishedLoading())
		{
			yield return null;
		}
		Type challengeType = Type.GetType(mIdentifier);
		ChallengeController cc = GlobalGameObjects.ChallengeController;
		// The balloon is rebuilt from the controller's current item quest; without one, the
		// balloon deletes itself.
		Challenge challenge = cc.currentItemQuest;
		if (challenge == null)
		{
			Destroy(gameObject);
			yield break;
		}

		Action accept = cc.GetChallengeAcceptedCallback(challenge, null, false);
		Action refuse = cc.GetChallengeRefusedCallback(challenge, null);
		// The reward item type comes from the controller's currentItemQuestReward, not from saved
		// balloon data.
		InitData(mIdentifier, challenge.GetChallengeDescription(), challenge.GetChallengeIcon().Icon, challenge.GetChallengeIcon().OverlayIcon, challenge.GetChallengeIcon().OverlayColor, cc.currentItemQuestReward, challenge.targetAmount, challenge.rewardAmount, challenge.experience, accept, refuse);
		OnProgress(challenge.GetProgress());
		GlobalGameObjects.ChallengeController.AddBalloon(mIdentifier, this.gameObject);
	}
	#endregion
}
