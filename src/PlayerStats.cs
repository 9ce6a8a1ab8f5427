/*
 * Stores level, experience and play time as savegame values and converts experience into levels.
 * Assigning Experience runs CheckLevelUp, which repeatedly spends the cost (level+4)*level+15
 * while below MaxLevel and collects shop unlocks. When a level is gained it starts a coroutine
 * that shows a level-up message once input is released. The setter then notifies ExperienceDisplay
 * and the statistics manager. Environment unlocks are offered as popups from CheckUnlocks, which
 * OnLoad subscribes to the main menu camera-shot end.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;


public class PlayerStats : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// With the default of 0, no level-up can occur, because Level is at least 1 and the loop
	/// requires Level &lt; MaxLevel.
	/// </summary>
	public int MaxLevel = 0;

	//use getter and setter for speedysave
	[SaveGameValue]
	public int Level {
		get {
			// Also rewrites the field, so a stored value below 1 is corrected on first read.
			_level = Mathf.Max(_level, 1);
			return _level;
		} set {
			_level = Mathf.Max(value, 1);
		}
	}
	[SaveGameValue]
	public int Experience {
		get {
			return _experience;
		} set {
			_experience = value;
			// Re-entrant: CheckLevelUp assigns Experience for each level gained, which re-enters
			// this setter, so nested checks run and the display and statistics are notified for
			// intermediate values too.
			bool level_up = CheckLevelUp();
			GlobalGameObjects.ExperienceDisplay.OnExperienceChanged(level_up);

			GlobalGameObjects.StatisticsManager.UpdateExperience (_level, _experience);
		}
	}
	[SaveGameValue]
	public float TimePlayed
	{
		get;
		set;
	}

	private int _level = 1;
	private int _experience = 0;

	private System.Collections.IEnumerator mLevelUpAction;
	
	//returns true if leveled up
	private bool CheckLevelUp ()
	{
		//Wait for Expassets to settle in the menu
		if(ObjectPool.GetInstance().GetObjectCount(ObjectPool.ObjectType.kDefaultExpBubble) > 0)
			return false;

		bool level_up = false;
		List<IIconSupplier> unlocks = new List<IIconSupplier>();
		// For example, with MaxLevel 10 and 50 XP at level 1: the cost of 20 gives level 2 with 30
		// left; the cost of 27 gives level 3 with 3 left; the cost of 36 then stops the loop.
		while (Experience >= GetExperienceRequiredForLevelUp() && Level < MaxLevel)
		{
			int xp = GetExperienceRequiredForLevelUp();
			++Level;
			level_up = true;
			Experience -= xp;
			
			unlocks.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
		}

		// Only one level-up coroutine runs at a time; unlocks gathered while one is pending are
		// not added to it.
		if (level_up && mLevelUpAction == null)
		{
			mLevelUpAction = TriggerLevelUp(unlocks);
			StartCoroutine(mLevelUpAction);
		}

		if (level_up){
			GlobalGameObjects.LeaderboardManager.UpdateLeaderboard();
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureLevelUp>(Level, false, 
			                                                                                     ItemEnum.PlaceHolder, null);
		}
		return level_up;
	}
	
	private void MoveToUnlockedEnvironment(EnvironmentData environment, ShopItem.CurrencyPrices price)
	{
		// With enough of the resource it pays and switches environment. Otherwise a gem popup
		// covers the shortfall, and its success handler spends the whole current amount before
		// buying.
		if (GlobalGameObjects.ResourceManager.HasResource(price.resource, price.amount)) {
			GlobalGameObjects.ResourceManager.UseResource(price.resource, price.amount, syncToServer: true);
			environment.Buy ();
			GlobalGameObjects.EnvironmentsManager.SetEnvironment (environment.environmentType, false);
		} else {
			ResourceManager.CreatePayWithGemsPopup(() => {
				GlobalGameObjects.ResourceManager.UseResource(price.resource, GlobalGameObjects.ResourceManager.ResourceAmounts[price.resource], syncToServer: true);
				environment.Buy ();
				GlobalGameObjects.EnvironmentsManager.SetEnvironment (environment.environmentType, false);
			}, 
			() => {}, 
			ResourceManager.GetGemCostForMissingResource(price.resource, price.amount), 
			new ShopItem.CurrencyPrices[] {
				new ShopItem.CurrencyPrices(price.resource, (price.amount - GlobalGameObjects.ResourceManager.ResourceAmounts[price.resource]))
			});
		}
	}

	/// <summary>
	/// Waits at least one frame end. Icons are built only when there are unlocks, otherwise the
	/// message receives null. Clearing the handle allows the next level-up to start a new
	/// coroutine.
	/// </summary>
	private System.Collections.IEnumerator TriggerLevelUp(List<IIconSupplier> unlockedItems)
	{
		// Wait until input was released so that the window isn't opened while still touching.
		do
		{
			yield return new WaitForEndOfFrame();
		} while (GlobalGameObjects.InputMaster.HasActiveInputs());

		List<GameObject> icons = null;
		
		if (unlockedItems.Count > 0)
		{
			icons = new List<GameObject>();
			
			for (int i = 0; i < unlockedItems.Count; ++i)
				icons.Add(unlockedItems[i].SupplyIcon(LayerID.UI));
		}
		
		MessageSystem.ShowMessage<LevelUpMessage>(icons);
		
		mLevelUpAction = null;
	}
	
	private int GetExperienceRequiredForLevelUp()
	{
		int level = Level; //to provide an appropriate speed bump
		
		// Level 1 costs 20 and level 10 costs 14*10+15 = 155.
		return (level + 4) * level + 15;
	}
	
	public int GetExperienceLeftForLevelUp()
	{
		return GetExperienceRequiredForLevelUp() - Experience;
	}
	
	/// <summary>
	/// Gets the level progress in percent.
	/// </summary>
	/// <returns>The level progress.</returns>
	public float GetLevelProgress()
	{
		// Applies pending level-ups first. The ratio is clamped, so 10 of 27 gives 0.37, and
		// surplus experience at MaxLevel still shows 1.
		CheckLevelUp();
		int level = GetExperienceRequiredForLevelUp();
		int exp = Experience;
		return Mathf.Clamp01((float)exp / (float)level); //1 = full
	}
		
	void Update()
	{
		TimePlayed += RealTimesystem.RealDeltaTime;
	}

	/// <summary>
	/// Queues a popup for at most the first unlocked environment per call and returns whether one
	/// was queued. The percentage uses integer maths, e.g. a final price of 120 against 100 gives
	/// 20. The old price appears only for a nonzero change, and a zero base price skips the
	/// division.
	/// </summary>
	public bool CheckEnvironmentUnlocks(System.Action callbackSuccess = null, System.Action callbackFailure = null)
	{
		List<IIconSupplier> unlocks = GlobalGameObjects.EnvironmentsManager.CheckUnlocks();
		foreach(IIconSupplier item in unlocks) {
			EnvironmentData environment = (EnvironmentData)item;
			PopupQueue.PopupUnlockedEnvironmentParameters p = new PopupQueue.PopupUnlockedEnvironmentParameters();
			p.environmentIcon = environment.icon;
			p.environmentName = environment.GetName();
			p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
			p.FlockSizeVisibility = PopupQueue.Visibility.kHide;
			p.ShopVisibility = PopupQueue.Visibility.kHide;
			p.XpBarVisibility = PopupQueue.Visibility.kHide;
			p.newPrice = new ShopItem.CurrencyPrices(Resource.HappyStars, environment.GetFinalPrice());
			if(environment.priceToBuy != 0) {
				p.percentage =  (environment.GetFinalPrice() - environment.priceToBuy)*100/environment.priceToBuy;
				if(p.percentage != 0) {
					p.oldPrice = new ShopItem.CurrencyPrices(Resource.HappyStars, environment.priceToBuy);
				}
			}
			p.successHandler = (() => { 
				if (callbackSuccess != null) { 
					callbackSuccess();
				}
				// The caller's success callback runs before the purchase attempt.
				MoveToUnlockedEnvironment(environment, p.newPrice);
			});
			p.failureHandler = (() => { 
				if (callbackFailure != null) { 
					callbackFailure();
				}
			});
			PopupQueue.CreatePopup<PopupUnlockedEnvironment>(p);
			return true;
		}
		return false;
	}
		
	public void CheckUnlocks(bool intoMainmenu)
	{
		// Runs only when not returning to the main menu: item unlock messages first, then
		// environment popups.
		if (!intoMainmenu) {
			List<IIconSupplier> unlocks = new List<IIconSupplier>();
			unlocks.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
			
			if (unlocks.Count > 0)
			{
				List<GameObject> icons = null;

				icons = new List<GameObject>();
				
				for (int i = 0; i < unlocks.Count; ++i)
					icons.Add(unlocks[i].SupplyIcon(LayerID.UI));

				MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
			}

			CheckEnvironmentUnlocks();
		}
	}

	public void OnLoad(List<System.Type> attributes)
	{
		// Refreshes the bar and level text from the loaded values; GetLevelProgress may apply
		// level-ups first.
		GlobalGameObjects.ExperienceDisplay.SetProgressBarValue(GetLevelProgress());
		GlobalGameObjects.ExperienceDisplay.UpdateLevelText();
		GlobalGameObjects.MainMenuController.onCamerashotEnded += CheckUnlocks;
	}
}
