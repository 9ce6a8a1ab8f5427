/*
 * Abstract MonoBehaviour base for items sold in the shop. It holds prices, charges, cooldown, lock
 * state and environment limits, and saves them through the [SaveGameValue] properties. BuyItem
 * picks one of four paths: free use, spending a charge, a skip-cooldown popup, or a resource
 * check. The charge, cooldown and resource paths end in UseItem, which runs the subclass's success
 * callback, pays through PayForItem, logs analytics and starts the cooldown. The cooldown and
 * charge-refill coroutines share the progress values and the mIsInCooldown and
 * mChargesAreReloading flags with the property setters. Awake resolves the item's enum from its
 * GameObject name and unlocks the item once its requirements are fulfilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using galrerel;

public abstract class ShopItem : MonoBehaviour, IComparable, IIconSupplier, ISavegameSerializeable
{
	public delegate void ChargesAdded();
	public delegate void ItemUnlocked();
	public delegate void ItemUsed();
	public delegate void PriceChanged();
	public delegate void ResourcesChanged();
	
	[Serializable]
	public class CurrencyPrices
	{
		public Resource resource;
		public int amount;
		
		public CurrencyPrices(Resource _resource, int _amount)
		{
			resource = _resource;
			amount = _amount;
		}

		/// <summary>
		/// Copies both fields, so the new entry's amount can be changed without touching the source
		/// entry.
		/// </summary>
		public CurrencyPrices(CurrencyPrices cp)
		{
			resource = cp.resource;
			amount = cp.amount;
		}
	}

	public enum ShopItemType
	{
		kUndefined = 0,
		kTypePlaceableItem = 1,
		kTypeConsumableItem = 2,
		kCustomization = 3,
	}

	public enum ShopItemCategory
	{
		kSheepItem,
		kSheepHat,
		kSheepColor,
		kPlant,
		kBuilding,
		kBackground,
		kTree = 7,
		kDecoObjects = 9,
		kFarm = 10,
		kPirate = 11,
		kWildWest = 12,
		kWinter = 13,
		kCheat = 1000000,
		kNone = 1000001
	}
	
	/// <summary>
	/// Equality comparer for category dictionary keys; the hash is the member's integer value, so
	/// distinct members never share a hash.
	/// </summary>
	public class ShopItemCategoryComparer : IEqualityComparer<ShopItem.ShopItemCategory>
	{
		public bool Equals(ShopItem.ShopItemCategory x, ShopItem.ShopItemCategory y)
		{
			return x == y;
		}
		
		public int GetHashCode(ShopItem.ShopItemCategory x)
		{
			return (int)x;
		}
	}

	public ShopItem.ChargesAdded OnChargesUpdated;
	public ShopItem.ItemUnlocked OnItemUnlocked;
	public ShopItem.ItemUsed OnItemUsed;
	public ShopItem.PriceChanged OnPriceChanged;
	public ShopItem.PriceChanged OnResourcesChanged;
	
	public Sprite icon = null;

	public bool hasOverlay;
	public Sprite overlayImage;
	
	public ShopItem.ShopItemType itemType = ShopItem.ShopItemType.kUndefined;
	
	public ShopItem.ShopItemCategory category = ShopItem.ShopItemCategory.kNone;

	[EnumHierarchy]
	public ObjectPool.ObjectType poolType;
	public int poolVariation;

	public string displayName = "item";
	public string description = "Item Description";
	
	/// <summary>
	/// UpdateChallenges resolves each asset's name as a type name; null entries are skipped.
	/// </summary>
	public TextAsset[] challengeTypes = null;
	
	/// <summary>
	/// Each entry pairs one resource with an amount. PayForItem, HasEnoughResources and the popups
	/// all iterate it, so it must be non-null before any purchase.
	/// </summary>
	public List<ShopItem.CurrencyPrices> itemPrice = null;

	public Environments[] lockedInEnvironments = null;

	public Color overlayColor = Constant.Color.white;
	public Color backgroundColor = Constant.Color.red;

	/// <summary>
	/// While charges are below this, ReloadCharges adds one charge per chargeReloadDuration
	/// seconds.
	/// </summary>
	public int maxCharges = 0;
	public bool allowDiscount = true;
	public int itemQuestReward = 0;
	
	private int _uses;
	[SaveGameValue]
	public int uses
	{
		get
		{
			return _uses;
		}
		set
		{
			_uses = value;
		}
	}
	
	[SerializeField]
	private int _charges;
	[SaveGameValue]
	public int charges
	{
		get
		{
			return _charges;
		}
		// Outside play mode only the value is stored. In play, a positive count ends any running
		// cooldown and listeners are notified. A refill coroutine also starts if charges are below
		// maxCharges and none is running.
		set
		{
			_charges = value;
			
			if(UnityEngine.Application.isPlaying)
			{
				if(_charges > 0 && IsInCooldown())
				{
					ResetCooldown();
				}
				
				if(OnChargesUpdated != null) 
				{
					OnChargesUpdated();
				}
				
				if(_charges < maxCharges && !mChargesAreReloading)
				{
					StartCoroutine(ReloadCharges());
				}
			}
		}
	}
	
	/// <summary>
	/// Seconds per refilled charge; at 0, ReloadCharges adds one charge every frame until the
	/// maximum is reached.
	/// </summary>
	public float chargeReloadDuration = 0.0f;
	private float mChargeReloadProgress = 0.0f;
	[SaveGameValue]
	public float chargeReloadProgress
	{
		get
		{
			return mChargeReloadProgress;
		}
		set
		{
			mChargeReloadProgress = value;
		}
	}

	/// <summary>
	/// Read as seconds; when positive, Awake replaces it with its square root clamped to 1–30.
	/// </summary>
	public float cooldownDuration = 1.0f;
	/// <summary>
	/// Fraction of the cooldown already elapsed, from 0 to 1; 1 means no cooldown remains.
	/// </summary>
	private float mCooldownProgress = 1.0f;
	[SaveGameValue]
	public float cooldownProgress
	{
		get
		{
			return mCooldownProgress;
		}
		set
		{
			mCooldownProgress = value;
			// Restoring a value below 1 resumes the cooldown from that point, unless a cooldown is
			// already running.
			if(!mIsInCooldown && value < 1)
			{
				mCooldownRoutine = StartCoroutine(StartCooldown(value));
			}
		}
	}
	
	private bool mChargesAreReloading = false;
	private bool mIsInCooldown = false;
	private Coroutine mCooldownRoutine = null;
	
	private bool _isLocked = true;
	
	/// <summary>
	/// The saved identity is the GameObject name, so setting it renames the object.
	/// </summary>
	[SaveGameValue]
	public string identifier
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}
	
	[SaveGameValue]
	public bool isLocked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
		}
	}
	
	private bool _isLoadedFromSavegame;
	[SaveGameValue]
	public bool isLoadedFromSavegame
	{
		get
		{
			return _isLoadedFromSavegame;
		}
		set
		{
			_isLoadedFromSavegame = true;
		}
	}
	
	private bool _hasUnseenUnlock;
	[SaveGameValue]
	public bool hasUnseenUnlock
	{
		get 
		{ 
			return _hasUnseenUnlock; 
		}
		set 
		{ 
			_hasUnseenUnlock = value; 
		}
	}
	
	/// <summary>
	/// InitRequirements parses this from the object name; PlaceHolder items cannot be unlocked.
	/// </summary>
	public ItemEnum itemIdentifier {
		get;
		private set;

	}
	[HideInInspector]
	public Requirement[] Requirements;
	
	/// <summary>
	/// Runs once per instance, guarded by mRequirementsAreInitialized; Awake and CheckUnlock both
	/// call it, so either may run first.
	/// </summary>
	private void InitRequirements() 
	{
		if (!mRequirementsAreInitialized) {
			mRequirementsAreInitialized = true;
			// Instantiated copies carry a "(Clone)" suffix that matches no ItemEnum name.
			// Enum.Parse throws if the stripped name still matches no member.
			var name = base.name.Replace ("(Clone)", string.Empty);
			itemIdentifier = (ItemEnum)Enum.Parse (typeof(ItemEnum), name);
			Requirements = Requirement.GetRequirements (itemIdentifier);
		
		}
	}
	
	/// <summary>
	/// Runs the callback once the target sheep is awake. If the sheep is waking up, the callback
	/// subscribes to OnWokeUp; if it is asleep, the callback goes to WakeUpWhenReady; otherwise it
	/// is invoked at once.
	/// </summary>
	protected void HandleSleepingSheep(InputHandler target, StateWakeUp.WokeUp wakeUpCallback) {
		StateWakeUp wakeUp = target.GetComponent<StateWakeUp>();
		if(wakeUp != null) {
			wakeUp.OnWokeUp += wakeUpCallback;
			return;
		}
		
		StateSleeping sleeping = target.GetComponent<StateSleeping>();
		if(sleeping != null) {
			sleeping.WakeUpWhenReady(wakeUpCallback);
			return;
		}
		
		wakeUpCallback(target);
	}
	
	private bool mRequirementsAreInitialized;
	
	public int sortingOrder = 0;
	
	public abstract void ActivateItem(InputHandler target, bool isForFree=false);

	public abstract int GetHighlightBitMask();
	
	public string GetLocalizedDisplayName()
	{
		return Language.Get(displayName);
	}
	
	public string GetLocalizedDescription()
	{
		
		// Items locked by the environment show a shared explanation instead of their own
		// description.
		if(IsLockedByEnvironment()) 
		{
			return Language.Get("T_CHALLENGE_DESC_ENVIRONMENT");
		}
		else 
		{
			return Language.Get(description);
		}
	}
	
	/// <summary>
	/// Each price is paid from its resource as far as the balance allows, and the shortfall is
	/// added one-to-one as gems. For example, a price of 10 with 6 owned spends 6 and adds 4 gems.
	/// Cooldown gems are added, and all gems are taken in a single UseResource call. Returns the
	/// sum of listed prices for analytics, not what was actually spent.
	/// </summary>
	protected virtual int PayForItem()
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		int resultGems = 0;
		int resultResources = 0;
		
		for(int i = 0; i < itemPrice.Count; i++)
		{
			resultResources += itemPrice[i].amount;			
				
			int amountToSpend = Mathf.Min(itemPrice[i].amount, resourceManager.ResourceAmounts[itemPrice[i].resource]);
			
			if(amountToSpend > 0)
			{
				resourceManager.UseResource(itemPrice[i].resource, amountToSpend);
					
				GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + itemPrice[i].resource.ToString().ToUpper(), identifier, amountToSpend);
			}

			resultGems += (itemPrice[i].amount - amountToSpend);
		}
			
		int skipCooldownGemAmount = GetGemCostsForCooldown();
		if(skipCooldownGemAmount > 0)
		{
			resultGems += GetGemCostsForCooldown();
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "skip cooldown", skipCooldownGemAmount);
		}

		if(resultGems > 0)
		{
			resourceManager.UseResource(Resource.Gem, resultGems);
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), identifier, resultGems);
		}
		
		
		return resultResources;
	}
	
	protected int GetGemCostsForCooldown()
	{
		// The result is rounded up, so any remaining time costs at least one gem when the rate is
		// positive; for example, 90 s left gives ceil(1.5 × rate).
		return Mathf.CeilToInt(ResourceManager.GEMS_TO_SKIP_COOLDOWN_PER_MINUTE * GetRemainingCooldownTime() / 60.0f);
	}

	public bool HasEnoughResources()
	{	
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		bool hasResources = true;
		
		// Only positive prices are checked; Config.ShopItemsForFree forces the result to true.
		for(int i = 0, n = itemPrice.Count; i < n; i++)
		{
			int amount = itemPrice[i].amount;
		    if(amount > 0)
			{
				hasResources &= resourceManager.HasResource(itemPrice[i].resource, amount);
			}
		}

		return hasResources || Config.ShopItemsForFree;
	}
	
	public void UpdateChallenges(int amount, GameObject target)
	{
		for (int i=0; i<challengeTypes.Length; i++)
		{
			if (challengeTypes[i] != null)
			{
				// Names that Type.GetType cannot resolve are skipped. With a target, progress is
				// reported at a point one unit above it.
				Type challengeType = Type.GetType(challengeTypes[i].name);

				if(challengeType != null)
				{
					if (target != null)
					{
						GlobalGameObjects.ChallengeController.OnChallengeProgress(challengeType, amount, true, itemIdentifier, target.transform.position + Constant.Vector3.up);
					}
					else
					{
						GlobalGameObjects.ChallengeController.OnChallengeProgress(challengeType, amount, true, itemIdentifier);
					}
				}
			}
		}
	}

	/// <summary>
	/// The success callback applies the item and returns how many places it took; at zero nothing
	/// is counted, paid or logged. With isForFree, payment is skipped but list prices are still
	/// summed for analytics.
	/// </summary>
	private void UseItem(ShopItemSuccess successCallback, GameObject target, bool isForFree)
	{
		int takenPlaces = successCallback();

		if (takenPlaces > 0)
		{			
			uses++;
			
			int spentGemsAndResources = 0;
			
			if(isForFree)
			{
				for(int i = 0; i < itemPrice.Count; i++)
				{
					spentGemsAndResources += itemPrice[i].amount;
				}
			}
			else
			{
				spentGemsAndResources = PayForItem();

			}

			if (OnItemUsed != null) 
			{
				OnItemUsed();
			}
			
			string categoryName = category.ToString ();
			// Drops the leading character and uppercases the rest; for example, kSheepHat becomes
			// SHEEPHAT.
			categoryName = categoryName.Substring (1).ToUpper ();
			
			DiscountManager discManager = GlobalGameObjects.DiscountManager;
			if(discManager != null && discManager.currentDiscountItem == this) {
				// Logging of discounted items should not count towards an challenge progress of a real pruchase
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDiscount>(1, true, ItemEnum.PlaceHolder);
				}
			// Themed categories such as kFarm count as deco through their parent in
			// ShopItemCategoryRelations.
			if ( category == ShopItem.ShopItemCategory.kDecoObjects || ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItem.ShopItemCategory.kDecoObjects) {
			
			  	SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseADecoItemEvent());
			}
			// Hat and color items require a non-null target, since GetComponent is called on it.
			if ( category == ShopItem.ShopItemCategory.kSheepHat)  {
				var needHandler = target.GetComponent<SheepNeedHandler>();
				
				if(needHandler != null) {
					needHandler.OnNeedSolved(SheepNeedSolution.Solution.kHat);
				}
			}
			
			if ( category == ShopItem.ShopItemCategory.kSheepColor)  {
				var needHandler = target.GetComponent<SheepNeedHandler>();
				
				if(needHandler != null) {
					needHandler.OnNeedSolved(SheepNeedSolution.Solution.kColor);
				}
			}	
			
			GoogleAnalyticsHandler.LogEvent("PURCHASED_CATEGORY_" + categoryName, identifier, spentGemsAndResources);
			GoogleAnalyticsHandler.LogEvent("ITEM_PURCHASED", identifier, spentGemsAndResources);

			// The previous cooldown routine is stopped before a new one starts from 0, so it stops
			// advancing mCooldownProgress.
			if (!HasCharges())
			{
				if (mCooldownRoutine != null)
				{
					StopCoroutine(mCooldownRoutine);
				}
				mCooldownRoutine = StartCoroutine(StartCooldown(0.0f));
			}
		  
		
			SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseAItemEvent());
		
			UpdateChallenges(takenPlaces, target);
		}
	}

	/// <summary>
	/// The paths are tried in order. Free use runs the callback without payment, cooldown or
	/// UseItem bookkeeping. Next comes a stored charge. For unlocked items, either the
	/// skip-cooldown popup or a resource check runs, and its confirm runs UseItem. A locked item
	/// without charges returns without calling either callback.
	/// </summary>
	public void BuyItem(ShopItemSuccess successCallback, Action failCallback, bool isForFree, GameObject target = null)
	{
		Action popupCancel = new Action(() => 
	        {
				if(failCallback != null) failCallback();
		});
		
		   if(isForFree || Config.ShopItemsForFree) 
		   {
			 	int refreshCount = successCallback();
				UpdateChallenges(refreshCount, target);
			    uses++;
		    } 
			else if(HasCharges())
			{
				// A charge is spent only if UseItem counted a use. Because UseItem runs before the
				// decrement, its HasCharges check still sees this charge, so using the last charge
				// starts no cooldown.
				int usesBefore = uses;
				UseItem(successCallback, target, true);
				if (uses > usesBefore)
				{
					charges--;
				}
				return;
			} 
			else if (!IsLocked())
			{
				if (IsInCooldown())
				{
					CreateSkipCooldownPopup(delegate(){
						UseItem(successCallback, target, false);
					}, popupCancel, GetGemCostsForCooldown());
					return;
				}
				else
				{
					
					CheckResources(delegate() {
						UseItem(successCallback, target, false);
					}, popupCancel);
					return;
				}
				
		    }
	}
	
	/// <summary>
	/// With enough resources the confirm runs at once. Otherwise, if any price is in gems, the gem
	/// shop opens with only the cancel callback wired. If no price is in gems, a pay-with-gems
	/// popup offers to cover the missing resources.
	/// </summary>
	public void CheckResources(System.Action confirmCallback, System.Action cancelCallback) {
		if(HasEnoughResources()) {
			if(confirmCallback != null) {
				confirmCallback ();
			}
		} else {
			for(int i = 0; i < itemPrice.Count; i++) {
				if(itemPrice[i].resource == Resource.Gem && itemPrice[i].amount > 0) {
					PopupQueue.PopupGemsParameters parameters = new PopupQueue.PopupGemsParameters();
					parameters.CallbackSuccess = null;
					parameters.CallbackCancel = cancelCallback;
					parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
					parameters.AddBackgroundPlane = true;
					PopupQueue.CreatePopup<PopupGems>(parameters);
					return;
				}
			}
			
			int gemCosts = ResourceManager.GetGemCostForMissingResources(itemPrice);
			CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(itemPrice);
			ResourceManager.CreatePayWithGemsPopup(confirmCallback, cancelCallback, gemCosts, missingResources, false);
		}
	}
	
	public void CheckCooldown(System.Action confirmCallback, System.Action cancelCallback){
		if(!IsInCooldown()) {
			if(confirmCallback != null) {
				confirmCallback ();
			}
		
		} else {
			
			CreateSkipCooldownPopup(confirmCallback, cancelCallback, GetGemCostsForCooldown());
		}
	}
	
	/// <summary>
	/// The popup's price is the cooldown gems plus missing resources converted to gems. Confirming
	/// re-checks the gem balance. If gems are short, the gem shop opens, and a successful purchase
	/// rebuilds this popup with the same arguments.
	/// </summary>
	private void CreateSkipCooldownPopup(System.Action confirmCallback, System.Action cancelCallback, int gemCosts) {
		int missingResourcesAsGems  = ResourceManager.GetMissingResourcesAsGemCosts(itemPrice);
		
		int combinedGemCosts = gemCosts + missingResourcesAsGems;
		
		Action callback = null;
		callback = delegate() {
			if(GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, combinedGemCosts))
			{
				if(confirmCallback != null)
				{
					confirmCallback();
				}
			}
			else 
			{
				PopupQueue.CreatePopup<PopupGems>
					(new PopupQueue.PopupGemsParameters()
					{ 	CallbackSuccess = delegate() {
							CreateSkipCooldownPopup(confirmCallback, cancelCallback, gemCosts);
					    }
					,	CallbackCancel = cancelCallback
					,	ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
					,	AddBackgroundPlane = true
						}
					);
			}
		};
		
		Action actCancle = new Action(() => {
			if(cancelCallback != null) {
				cancelCallback();
			}	
		});
		
		// Remaining seconds are rounded and shown as minutes:seconds, so 95 s gives "1:35";
		// minutes are total minutes, not capped at 59.
		TimeSpan timeSpan = TimeSpan.FromSeconds(Mathf.RoundToInt(cooldownDuration * (1 - mCooldownProgress)));
		string readableTime = String.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		
		
		string popupTitle;
		string popupText;
		
		// The wording switches to buy-instantly when resources are also missing, because the gems
		// then cover more than the cooldown.
		if(missingResourcesAsGems > 0)
		{
			popupTitle = Language.GetStringWithParams("T_POPUP_BUY_INSTANTLY_TITLE", "number", combinedGemCosts.ToString());
			popupText = Language.GetStringWithParams("T_POPUP_BUY_INSTANTLY_TEXT", "number", readableTime);
		}
		else 
		{
			popupTitle = Language.GetStringWithParams("T_POPUP_SKIP_COOLDOWN", "number", combinedGemCosts.ToString());
			popupText = Language.GetStringWithParams("T_POPUP_SKIP_COOLDOWN_MIN", "number", readableTime);
		}
		 
		CurrencyPrices[] priceArray = new CurrencyPrices[]
		{ new CurrencyPrices(Resource.Gem, combinedGemCosts) };

		PopupQueue.CreatePopup<PopupYesNoPriceText>
			(new PopupQueue.PopupYesNoPriceTextParameters(){ Title = popupTitle
			,	Text = popupText
			,	Prices = priceArray
			,	CallbackCancel = actCancle
			,	CallbackConfirm = callback
			,	ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
			,	AddBackgroundPlane = true
			});
		GoogleAnalyticsHandler.LogView ("SKIP_COOLDOWN_POPUP");
	}

	/// <summary>
	/// Goes through the charges setter, so it can end a cooldown and start refilling; the message
	/// with the item's icon appears only for a positive amount.
	/// </summary>
	public void AddCharges(int amount, bool showMessage = true)
	{
		charges += amount;
		if(amount > 0 && showMessage)
		{
			List<GameObject> replacement = new List<GameObject>(1);
			replacement.Add(SupplyIcon(LayerID.UI));
			ItemFreeChargeMessage message = MessageSystem.ShowMessage<ItemFreeChargeMessage>(replacement);
			message.itemCount = amount;
		}
	}

	public int GetAmountOfCharges()
	{
		return charges;
	}
	
	public float GetCooldownProgress()
	{
		return mCooldownProgress;
	}
	
	/// <summary>
	/// For example, progress 0.25 with a 20 s cooldown leaves 15 s.
	/// </summary>
	public float GetRemainingCooldownTime()
	{
		return (1.0f - mCooldownProgress) * cooldownDuration;
	}
	
	public bool HasCharges()
	{
		return charges > 0;
	}
	
	public bool IsInCooldown()
	{
		return mIsInCooldown;
	}

	/// <summary>
	/// Setting progress to 1 also makes a running StartCooldown loop exit on its next frame.
	/// </summary>
	public void ResetCooldown()
	{
		if(mIsInCooldown)
		{
			mIsInCooldown = false;
			mCooldownProgress = 1.0f;
		}
	}

	public bool IsLocked()
	{
		return isLocked;
	}
	
	/// <summary>
	/// Progress grows by deltaTime/cooldownDuration each frame, so from 0 with a 10 s cooldown it
	/// reaches 1 after about 10 s.
	/// </summary>
	private IEnumerator StartCooldown(float progress) 
	{
		mCooldownProgress = progress;
		mIsInCooldown = true;
		
		while(mCooldownProgress < 1.0f)
		{
			mCooldownProgress += UnityEngine.Time.deltaTime/cooldownDuration;
			mCooldownProgress = Mathf.Min(mCooldownProgress, 1.0f);
			
			yield return null;
		}
		
		mIsInCooldown = false;
		mCooldownProgress = 1.0f; //ensure clean end since coroutine may aborted super shortly after starting
		yield return null;
	}
	
	/// <summary>
	/// Elapsed time builds up in mChargeReloadProgress, which is also saved. Each full
	/// chargeReloadDuration adds one charge, and the overshoot carries over. The flag stops the
	/// charges setter, reached through AddCharges, from starting a second refill.
	/// </summary>
	private IEnumerator ReloadCharges()
	{
		mChargesAreReloading = true;
		
		while(charges < maxCharges)
		{
			mChargeReloadProgress += UnityEngine.Time.deltaTime;
			
			if(mChargeReloadProgress >= chargeReloadDuration)
			{
				AddCharges(1, true);
				mChargeReloadProgress -= chargeReloadDuration;
			}
			
			yield return null;
		}
		
		mChargesAreReloading = false;
		yield return null;
	}
	
	public virtual bool ReleaseGamePadInput()
	{
		return true;
	}
	
	void Awake()
	{
		InitRequirements();
		
		// For example, 100 becomes 10, 0.25 becomes 1, and 2500 becomes 30.
		if(cooldownDuration > 0.0f)
		{
			cooldownDuration = Mathf.Clamp(Mathf.Sqrt(cooldownDuration), 1.0f, 30.0f);
		}
		
		if(UnityEngine.Application.isPlaying && _charges < maxCharges && !mChargesAreReloading)
		{
			StartCoroutine(ReloadCharges());
		}
		
		// Items unlocked here at startup, rather than restored from a savegame, are not flagged as
		// newly unlocked.
		if(!isLoadedFromSavegame && CheckUnlock())
		{
			hasUnseenUnlock = false;
		}
	}
	
	/// <summary>
	/// Unlocks silently when every requirement is fulfilled or none exist. Returns true only if
	/// this call changed the item from locked to unlocked.
	/// </summary>
	public bool CheckUnlock()
	{
		InitRequirements();
		
		bool hasNoRequirements = Requirements == null || Requirements.Count () < 1;
		
		if (!hasNoRequirements) {
			hasNoRequirements = true;

			for(int i = 0; i < Requirements.Length; i++)
			{
				hasNoRequirements &= Requirements[i].IsFulfilled();
			}
		}

		if(isLocked && hasNoRequirements) {
			return Unlock(false);
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The cooldown is restored before charges, so a positive charge count then ends the restored
	/// cooldown through the charges setter. That setter also restarts refilling below maxCharges.
	/// </summary>
	public void RestoreFromSavegame(bool isLocked, float reloadProgress, float cooldownProgress, int charges)
	{
		this.isLocked = isLocked;
		chargeReloadProgress = reloadProgress;
		this.cooldownProgress = cooldownProgress;
		this.charges = charges;
		
		if(!isLocked && OnItemUnlocked != null)
		{
			OnItemUnlocked();
		}
	}
	
	/// <summary>
	/// Returns false for items already unlocked or PlaceHolder items. Sets hasUnseenUnlock so the
	/// unlock can be shown as new.
	/// </summary>
	public bool Unlock(bool showUnlockMessage)
	{
		if(!isLocked || itemIdentifier == ItemEnum.PlaceHolder) {
			return false;
		}	
		
		isLocked = false;
		hasUnseenUnlock = true;
		
		if(showUnlockMessage)
		{	
			List<GameObject> replacement = new List<GameObject>{SupplyIcon(LayerID.UI)};
			ItemUnlockMessage message = MessageSystem.ShowMessage<ItemUnlockMessage>(replacement); 
		}
		
		if(OnItemUnlocked != null)
		{
			OnItemUnlocked();
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds a new GameObject that the caller owns. The optional overlay is a child offset 0.01
	/// along negative z and tinted with overlayColor.
	/// </summary>
	public GameObject SupplyIcon(int layer)
	{
		GameObject go = new GameObject("icon");
		go.AddComponent<SpriteRenderer>().sprite = icon;
		go.layer = layer;
		
		if(hasOverlay)
		{
			GameObject overlay = new GameObject("overlay");
			overlay.transform.parent = go.transform;
			overlay.transform.localPosition = Constant.Vector3.zero + Constant.Vector3.back * 0.01f;
			overlay.transform.localScale = Constant.Vector3.one;
			
			SpriteRenderer spriteOverlay = overlay.AddComponent<SpriteRenderer>();
			spriteOverlay.sprite = overlayImage;
			spriteOverlay.color = overlayColor;
			overlay.layer = layer;
		}
		
		return go;
	}	
	
	/// <summary>
	/// Greyed out when the environment forbids the item or it is locked with no charges; charges
	/// let a locked item be used.
	/// </summary>
	public virtual bool ShowGreyscaledInShop()
	{
		return (IsLockedByEnvironment()
				|| (!HasCharges() && IsLocked()));
	}
	
	public virtual bool CanBeBought()
	{
		return !IsLockedByEnvironment() && (HasCharges() || !IsLocked());
	}
	
	/// <summary>
	/// If the category is tied to an environment, the item is allowed only there. Otherwise it is
	/// blocked in each environment listed in lockedInEnvironments, which must then be non-null.
	/// </summary>
	public bool IsLockedByEnvironment()
	{
		Environments envCategory = ShopItemHolder.GetInstance().GetCategoryEnvironment(category);
		
		if(envCategory != Environments.kUndefined)
		{
			return !(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == envCategory);
		} 
		else 
		{
			for(int i = 0; i < lockedInEnvironments.Length; i++)
			{
				if(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == lockedInEnvironments[i])
					return true;
			}
			
			return false;
		}
		
	}
			
	public virtual void OnRefresh() {
		
	}
	
	
	
	public void OnLoad(List<Type> attributes)
	{}
	
	/// <summary>
	/// Orders by sortingOrder, ascending; anything that is not a ShopItem compares as equal.
	/// </summary>
	public int CompareTo(System.Object obj)
	{
	    ShopItem item = obj as ShopItem;
		if(item != null)
		{
			if(item.sortingOrder > this.sortingOrder)
			{
				return -1;
			} 
			else if(item.sortingOrder < this.sortingOrder)
			{
				return 1;
			}
		}
	    return 0;
	}
}
