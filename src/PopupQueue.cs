using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Opens popups one at a time. CreatePopup queues the parameters; the popup itself is built by the
/// static Create(parameters) of its class when no other popup is open, otherwise when the open one
/// has faded out (Popup.FadeOut calls PopupClosed and then CheckCurrentPopupQueue). While a popup
/// is open, the HUD (shop, resources, xp bar, book, flock size) is moved as its parameters ask.
/// </summary>
public static class PopupQueue
{
	public enum Visibility
	{
		kHide,
		kShow,
		kOpen
	}

	public delegate void PopupDelegate(Popup popup);

	public static event PopupDelegate OnPopupOpened;
	public static event PopupDelegate OnPopupClosed;

	/// <summary>
	/// Parameters of the open popup. After PopupClosed they stay set until CheckCurrentPopupQueue,
	/// so the closing popup can restore the HUD from them.
	/// </summary>
	public static PopupParameters currentlyOpenPopupParameters;

	private class QueueEntry
	{
		public Type popupType;
		public PopupParameters parameters;
	}

	private static List<QueueEntry> mQueue = new List<QueueEntry>();
	private static Popup mCurrentPopup;
	private static PopupParameters mLastPopupParameters;
	// True between PopupClosed and CheckCurrentPopupQueue of the popup that fades out.
	private static bool mClosing;

	/// <summary>
	/// Queues a popup of type T; it opens at once when no popup is open.
	/// </summary>
	public static void CreatePopup<T>(PopupParameters parameters) where T : Popup
	{
		if (parameters == null)
		{
			throw new ArgumentNullException("parameters");
		}

		QueueEntry entry = new QueueEntry();
		entry.popupType = typeof(T);
		entry.parameters = parameters;

		// Higher priority first; equal priorities keep their order.
		int index = mQueue.Count;
		while (index > 0 && mQueue[index - 1].parameters.PopupPriority < parameters.PopupPriority)
		{
			index--;
		}
		mQueue.Insert(index, entry);

		if (!IsPopupOpen())
		{
			OpenNextPopup(null);
		}
	}

	public static Popup GetCurrentPopup()
	{
		if (mCurrentPopup == null)
		{
			return null;
		}
		return mCurrentPopup;
	}

	public static void CloseCurrentPopup()
	{
		Popup popup = GetCurrentPopup();
		if (popup != null)
		{
			popup.ClosePopup();
		}
	}

	public static bool PopupCurrentlyActive<T>() where T : Popup
	{
		return GetCurrentPopup() is T;
	}

	/// <summary>
	/// True when a popup with parameters of the same kind is waiting in the queue.
	/// </summary>
	public static bool PopupAlreadyInQueue(PopupParameters parameters)
	{
		for (int i = 0; i < mQueue.Count; i++)
		{
			if (mQueue[i].parameters.GetType() == parameters.GetType())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Parameters of the popup that opens next, or null when the queue is empty.
	/// </summary>
	public static PopupParameters GetNextPopupParameters()
	{
		return mQueue.Count > 0 ? mQueue[0].parameters : null;
	}

	/// <summary>
	/// Parameters of the popup that closed right before the current one opened, or null when the
	/// current one opened with no popup before it.
	/// </summary>
	public static PopupParameters GetLastPopupParameters()
	{
		return mLastPopupParameters;
	}

	/// <summary>
	/// Called by the popup when its fade-out has ended.
	/// </summary>
	public static void PopupClosed(Popup popup)
	{
		if (popup != mCurrentPopup && !ReferenceEquals(popup, mCurrentPopup))
		{
			return;
		}

		mCurrentPopup = null;
		mClosing = true;

		if (currentlyOpenPopupParameters != null && currentlyOpenPopupParameters.FlockSizeVisibility == Visibility.kHide && GlobalGameObjects.FlockSizeDisplay != null)
		{
			GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
		}

		if (OnPopupClosed != null)
		{
			OnPopupClosed(popup);
		}
	}

	/// <summary>
	/// Opens the next queued popup once the current one is gone.
	/// </summary>
	public static void CheckCurrentPopupQueue()
	{
		if (GetCurrentPopup() != null)
		{
			return;
		}

		PopupParameters closedParameters = mClosing ? currentlyOpenPopupParameters : null;
		mClosing = false;
		currentlyOpenPopupParameters = null;

		if (mQueue.Count > 0)
		{
			OpenNextPopup(closedParameters);
		}
	}

	/// <summary>
	/// Forgets all queued and open popups and who listened to them (the scene they lived in is gone).
	/// </summary>
	public static void Reset()
	{
		OnPopupOpened = null;
		OnPopupClosed = null;
		mQueue.Clear();
		mCurrentPopup = null;
		currentlyOpenPopupParameters = null;
		mLastPopupParameters = null;
		mClosing = false;
	}

	private static bool IsPopupOpen()
	{
		if (mClosing || GetCurrentPopup() != null)
		{
			return true;
		}

		// A popup that was destroyed without fading out does not block the queue.
		currentlyOpenPopupParameters = null;
		return false;
	}

	private static void OpenNextPopup(PopupParameters lastParameters)
	{
		while (mQueue.Count > 0)
		{
			QueueEntry entry = mQueue[0];
			mQueue.RemoveAt(0);

			mLastPopupParameters = lastParameters;
			currentlyOpenPopupParameters = entry.parameters;

			Popup popup = InvokeCreate(entry.popupType, entry.parameters);
			if (popup == null)
			{
				// Nothing was built: go on with the next one.
				currentlyOpenPopupParameters = null;
				continue;
			}

			mCurrentPopup = popup;

			if (entry.parameters.AddBackgroundPlane)
			{
				popup.AddBackgroundPlane();
			}

			ApplyVisibility(entry.parameters);

			if (GlobalGameObjects.PopupManager != null)
			{
				GlobalGameObjects.PopupManager.PopupOpened();
			}

			if (OnPopupOpened != null)
			{
				OnPopupOpened(popup);
			}
			return;
		}
	}

	/// <summary>
	/// Calls the static Create of the popup class that takes these parameters.
	/// </summary>
	private static Popup InvokeCreate(Type popupType, PopupParameters parameters)
	{
		MethodInfo create = FindCreate(popupType, parameters.GetType(), BindingFlags.DeclaredOnly);
		if (create == null)
		{
			create = FindCreate(popupType, parameters.GetType(), BindingFlags.FlattenHierarchy);
		}
		if (create == null)
		{
			throw new InvalidOperationException(popupType.Name + " has no Create(" + parameters.GetType().Name + ")");
		}

		// Errors of Create come out as they are, with their own stack.
		return (Popup)create.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { parameters }, null);
	}

	private static MethodInfo FindCreate(Type popupType, Type parameterType, BindingFlags extraFlags)
	{
		MethodInfo best = null;
		foreach (MethodInfo method in popupType.GetMethods(BindingFlags.Public | BindingFlags.Static | extraFlags))
		{
			if (method.Name != "Create" || !typeof(Popup).IsAssignableFrom(method.ReturnType))
			{
				continue;
			}

			ParameterInfo[] methodParameters = method.GetParameters();
			if (methodParameters.Length != 1 || !methodParameters[0].ParameterType.IsAssignableFrom(parameterType))
			{
				continue;
			}

			// The most specific parameter type wins.
			if (best == null || best.GetParameters()[0].ParameterType.IsAssignableFrom(methodParameters[0].ParameterType))
			{
				best = method;
			}
		}
		return best;
	}

	/// <summary>
	/// Moves the HUD for the popup that opens; Popup.FadeOut (and PopupClosed for the flock size)
	/// undo it.
	/// </summary>
	private static void ApplyVisibility(PopupParameters parameters)
	{
		if (GlobalGameObjects.ShopHud != null && parameters.ShopVisibility == Visibility.kHide)
		{
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
		}

		if (GlobalGameObjects.ResourceDisplay != null)
		{
			if (parameters.ResourceDisplayVisibility == Visibility.kHide)
			{
				GlobalGameObjects.ResourceDisplay.HideAllResources();
			}
			else if (parameters.ResourceDisplayVisibility == Visibility.kOpen)
			{
				GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
			}
		}

		if (GlobalGameObjects.ExperienceDisplay != null && parameters.XpBarVisibility == Visibility.kHide)
		{
			GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
		}

		if (GlobalGameObjects.AdventureDisplay != null && parameters.BookVisibility == Visibility.kHide)
		{
			GlobalGameObjects.AdventureDisplay.DisableAdventureDisplay();
		}

		if (GlobalGameObjects.FlockSizeDisplay != null && parameters.FlockSizeVisibility == Visibility.kHide)
		{
			GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
		}
	}

	/// <summary>
	/// What every popup reads. By default a popup pauses the game and moves the shop and the book
	/// aside; the other HUD parts stay.
	/// </summary>
	public class PopupParameters
	{
		public bool ShouldPause = true;
		public bool AddBackgroundPlane;
		// Queued popups with a higher priority open first.
		public int PopupPriority;

		public Visibility ShopVisibility = Visibility.kHide;
		public Visibility ResourceDisplayVisibility = Visibility.kShow;
		public Visibility XpBarVisibility = Visibility.kShow;
		public Visibility BookVisibility = Visibility.kHide;
		public Visibility FlockSizeVisibility = Visibility.kShow;

		public GameObject Target;
		public string Title;
		public string Headline;
		public string Text;

		public Action CallbackConfirm;
		public Action CallbackCancel;
		public Action CallbackClose;
		public Action CallbackSuccess;
		public Action CallbackRemove;
	}

	/// <summary>
	/// Shared by the quest popups: what the quest asks for, what it pays and how long it runs.
	/// </summary>
	public class PopupGemChallengeParametersCommon : PopupParameters
	{
		public string Description;
		public Sprite TargetIcon;
		public Sprite OverlayIcon;
		public Color OverlayColor = Color.white;
		public int TargetAmount;
		public int SolvedResourceAmount;
		public int SolvedExpAmount;
		public Sprite rewardIcon;
		public Sprite rewardOverlayIcon;
		public Color rewardOverlayColor = Color.white;
		// A total of zero or less means the quest has no time limit.
		public int secondsLeft;
		public int secondsTotal;
	}

	public class PopupChallengeParameters : PopupGemChallengeParametersCommon
	{
	}

	public class PopupGemChallengeParameters : PopupGemChallengeParametersCommon
	{
	}

	public class PopupAdventureParameters : PopupGemChallengeParametersCommon
	{
		public PopupAdventure.ShowType showType = PopupAdventure.ShowType.kShowAll;
		public int startIndex = -1;
	}

	public class PopupOKParameters : PopupParameters
	{
	}

	public class PopupOKTextParameters : PopupParameters
	{
		public Vector2 size = Popup.DEFAULT_SIZE;
		public float TextBoxHeight = 0.425f;
		public CCText.HorizontalAnchorMode anchorHorizontal = CCText.HorizontalAnchorMode.Center;
		public CCText.AlignmentMode align = CCText.AlignmentMode.Left;
	}

	public class PopupYesNoParameters : PopupParameters
	{
	}

	public class PopupYesNoTextParameters : PopupParameters
	{
	}

	public class PopupYesNoPriceParameters : PopupParameters
	{
		public ShopItem.CurrencyPrices[] Prices;
	}

	public class PopupYesNoPriceTextParameters : PopupParameters
	{
		public ShopItem.CurrencyPrices[] Prices;
	}

	public class PopupIncreasePastureParameters : PopupParameters
	{
		public int FlockSizeIncrease;
		public ShopItem.CurrencyPrices[] Prices;
	}

	public class PopupPastureTooSmallParameters : PopupParameters
	{
		public int FlockSizeIncrease;
		public ShopItem.CurrencyPrices[] Prices;
		public Transform FollowedTransform;
	}

	public class PopupMissingResourcesParameters : PopupParameters
	{
		public int GemCost;
		public ShopItem.CurrencyPrices[] MissingResources;
	}

	public class PopupGemsParameters : PopupParameters
	{
	}

	public class PopupResourceShopParameters : PopupParameters
	{
		public Resource Resource;
		// Runs when the shop closes.
		public Action Callback;
		// Grid cell of the gamepad cursor when the shop opens again.
		public int cursorPosX;
		public int cursorPosY;
		public Dictionary<int, Vector2> cursorScreenPositions;
	}

	public class PopupStorageIncreaseParameters : PopupParameters
	{
		public Resource resourceType;
		public ResourceInputHandler resourceInputHandler;
	}

	public class PopupSpeechbubbleParameters : PopupParameters
	{
		public string Description;
		public bool faceLeft = true;
		public bool arrowDown = true;
		// Horizontal place of the bubble relative to the target, 0..1.
		public float offsetPercentageX;
		public string animationTrigger;
	}

	public class PopupTutorialBoardParameters : PopupParameters
	{
		public string Description;
		public string AnimationName;
	}

	public class PoupupPressToContinueParameters : PopupParameters
	{
		public bool pauseSoundAndMusic;
	}

	public class PopupSettingsParameters : PopupParameters
	{
		public bool isMainmenu;
	}

	public class PopupInfoParameters : PopupParameters
	{
	}

	public class PopupHelpBoardParameters : PopupParameters
	{
		public bool isMainMenu;
	}

	public class PopupNotificationsParameters : PopupParameters
	{
	}

	public class PopupStatisticsParameters : PopupParameters
	{
	}

	public class PopupCloudStorageParameters : PopupParameters
	{
		public bool firstStart;
	}

	public class PopupCloudStorageExtendedParameters : PopupParameters
	{
		public CloudStorageManager.ConflictType conflictType;
		public SnapshotData local;
		public SnapshotData remote;
		public bool hasUnresolvedConflict;
		// This popup hands itself to its close callback.
		public new Action<PopupCloudStorageExtended> CallbackClose;
	}

	public class PopupGoogleAnalyticsParameters : PopupParameters
	{
	}

	public class PopupGoogleGiftOverviewParameters : PopupParameters
	{
		public Queue<RequestHandlerQueueItem> Queue;
	}

	public class PopupSocialRequestParameters : PopupParameters
	{
		// Amounts preset in the pickers (the request carries one byte per resource).
		public byte woolAmount;
		public byte woodAmount;
		public byte petalAmount;
		public byte happyStarAmount;
	}

	public class PopupDailyRewardParameters : PopupParameters
	{
		public int maxDays;
		public int consecutiveDay;
		public int gemAmount;
		public bool doubledReward;
	}

	public class PopupExperienceParameters : PopupParameters
	{
		public float lastSeenLevel;
		public Action Callback;
	}

	public class PopupUnlockedEnvironmentParameters : PopupParameters
	{
		public Sprite environmentIcon;
		public string environmentName;
		public ShopItem.CurrencyPrices newPrice;
		public ShopItem.CurrencyPrices oldPrice;
		// Change from the base price in percent, e.g. -25.
		public int percentage;
		public Action successHandler;
		public Action failureHandler;
	}

	public class PopupEnvironmentSelectionParameters : PopupParameters
	{
		public Sprite CategoryIcon;
		public Sprite BackButton;
		public Sprite ButtonBackground;
		public Action Callback;
	}

	public class PopupVideoBalloonParameters : PopupParameters
	{
		public Sprite Spinner;
	}
}
