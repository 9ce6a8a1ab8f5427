using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A quest: count the game's events up to a target amount and pay a reward. ChallengeController
/// makes one template of every concrete subclass through reflection (so each needs a public
/// parameterless constructor), picks the next quest among the available ones and saves the running
/// ones with SaveToString.
/// </summary>
public abstract class Challenge
{
	public enum ChallengeType
	{
		Challenge,
		GemQuest,
		Item,
		Adventure
	}

	public const int PRIORITY_LOW = 1;
	public const int PRIORITY_NORMAL = 2;
	public const int PRIORITY_HIGH = 4;

	// The most sheep a quest asks for when its target follows the flock.
	private const int kMaxFlockTarget = 8;

	private const char kSeparator = ',';

	public int targetAmount = 1;
	public int rewardAmount;
	public int experience;

	// Set when a tutorial started the quest; solving it finishes that tutorial.
	public Type tutorialType;
	public TutorialElementChallenge tutorialElement;

	// Text key of Strings.cs; the popups fill in {number} with the target amount.
	protected string mDescription = string.Empty;
	protected int mProgress;
	protected ItemEnum mItem = ItemEnum.PlaceHolder;
	protected int mPriority = PRIORITY_NORMAL;
	protected int mMinLevel;
	protected ItemEnum mRequiredItem = ItemEnum.PlaceHolder;
	protected Environments mRequiredEnvironment = Environments.kUndefined;
	// A tutorial that has to be finished before the quest is offered.
	protected Type mRequiredTutorial;
	// Seconds to solve the quest once accepted; 0 means no time limit.
	protected int mDuration;
	// When set, the target grows with ChallengeController's difficulty (the player level, up to 10):
	// targetAmount = mBaseTarget + mTargetPerDifficulty * difficulty.
	protected int mBaseTarget;
	protected int mTargetPerDifficulty;
	// The target is the flock size (at most kMaxFlockTarget), e.g. "let every sheep eat".
	protected bool mTargetFollowsFlock;

	private DateTime mActivatedTime = DateTime.MinValue;

	/// <summary>
	/// Seconds since the player accepted the quest.
	/// </summary>
	public int activeSeconds
	{
		get
		{
			if (mActivatedTime == DateTime.MinValue)
			{
				return 0;
			}
			return (int)(DateTime.Now - mActivatedTime).TotalSeconds;
		}
	}

	public virtual ChallengeType GetChallengeType()
	{
		return ChallengeType.Challenge;
	}

	public Type GetTypeOfChallenge()
	{
		return GetType();
	}

	public string GetChallengeDescription()
	{
		return mDescription;
	}

	public virtual bool ShowTargetAmount()
	{
		return targetAmount > 1;
	}

	public int GetPriority()
	{
		return mPriority;
	}

	public void SetItem(ItemEnum item)
	{
		mItem = item;
	}

	/// <summary>
	/// The icon configured on ChallengeController for this quest type (a plain one when none is).
	/// </summary>
	public ChallengeController.ChallengeIcon GetChallengeIcon()
	{
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		if (controller != null && controller.ChallengeIcons != null)
		{
			string typeName = GetType().ToString();
			for (int i = 0; i < controller.ChallengeIcons.Length; i++)
			{
				if (controller.ChallengeIcons[i].TypeName == typeName)
				{
					return controller.ChallengeIcons[i];
				}
			}
		}
		return new ChallengeController.ChallengeIcon() { TypeName = GetType().ToString(), Icon = controller != null ? controller.GetExclamationMark() : null, OverlayColor = Constant.Color.white };
	}

	/// <summary>
	/// Whether the quest may be offered now: level, a required shop item that is unlocked, a
	/// required environment that is the current one and a required tutorial that is finished.
	/// </summary>
	public virtual bool IsAvailable()
	{
		if (GlobalGameObjects.PlayerStats != null && GlobalGameObjects.PlayerStats.Level < mMinLevel)
		{
			return false;
		}
		if (mRequiredItem != ItemEnum.PlaceHolder && ShopItemHolder.GetInstance().IsItemLocked(mRequiredItem))
		{
			return false;
		}
		if (mRequiredEnvironment != Environments.kUndefined)
		{
			EnvironmentsManager environments = GlobalGameObjects.EnvironmentsManager;
			if (environments == null || environments.CurrentEnvironment != mRequiredEnvironment)
			{
				return false;
			}
		}
		if (mRequiredTutorial != null && (TutorialSystem.GetInstance() == null || !TutorialSystem.GetInstance().IsTutorialFinished(mRequiredTutorial)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The quest is chosen: progress starts at zero and the target is set for the current game.
	/// </summary>
	public virtual void StartChallenge()
	{
		mProgress = 0;
		mActivatedTime = DateTime.MinValue;
		if (mTargetPerDifficulty > 0 && GlobalGameObjects.ChallengeController != null)
		{
			targetAmount = mBaseTarget + Mathf.RoundToInt(mTargetPerDifficulty * GlobalGameObjects.ChallengeController.GetDifficulty());
		}
		if (mTargetFollowsFlock)
		{
			UpdateFlockTarget();
		}
	}

	/// <summary>
	/// The player accepted the quest: a time limit starts now.
	/// </summary>
	public void ActivateChallenge()
	{
		mActivatedTime = DateTime.Now;
	}

	/// <summary>
	/// The quest's balloon is up.
	/// </summary>
	public virtual void OnChallengeStarted()
	{
		GoogleAnalyticsHandler.LogEvent("CHALLENGE_STARTED", GetType().ToString(), targetAmount);
	}

	public void OnFlockSizeChange()
	{
		if (mTargetFollowsFlock)
		{
			UpdateFlockTarget();
		}
	}

	private void UpdateFlockTarget()
	{
		int sheep = GlobalGameObjects.FlockManager != null ? GlobalGameObjects.FlockManager.GetSheepCount() : 1;
		// A target never drops below what has already been done.
		targetAmount = Mathf.Max(Mathf.Clamp(sheep, 1, kMaxFlockTarget), Mathf.Min(mProgress, kMaxFlockTarget));
	}

	/// <summary>
	/// Counts solves (or sets the count when increment is false) for the quest's item; returns
	/// whether the count changed.
	/// </summary>
	public bool OnProgress(int numberOfSolves, bool increment, ItemEnum item)
	{
		if (IsSolved() || !CountsItem(item))
		{
			return false;
		}
		int progress = increment ? mProgress + numberOfSolves : numberOfSolves;
		progress = Mathf.Clamp(progress, 0, targetAmount);
		if (progress == mProgress)
		{
			return false;
		}
		mProgress = progress;
		return true;
	}

	/// <summary>
	/// Events for another item than the one the quest asks for do not count.
	/// </summary>
	protected virtual bool CountsItem(ItemEnum item)
	{
		return mItem == ItemEnum.PlaceHolder || item == mItem;
	}

	public float GetProgress()
	{
		return targetAmount > 0 ? Mathf.Clamp01((float)mProgress / targetAmount) : 1f;
	}

	public bool IsSolved()
	{
		return mProgress >= targetAmount;
	}

	/// <summary>
	/// The quest was solved and paid: a tutorial that started it is finished.
	/// </summary>
	public virtual void Solved()
	{
		if (tutorialType != null && TutorialSystem.GetInstance() != null)
		{
			TutorialSystem.GetInstance().FinishTutorial(tutorialType, 0, true, null, null);
		}
	}

	public bool IsTimedChallenge()
	{
		return mDuration > 0;
	}

	public int GetDuration()
	{
		return mDuration;
	}

	/// <summary>
	/// Time left of a timed quest; before it is accepted the whole duration.
	/// </summary>
	public int GetSecondsLeft()
	{
		if (!IsTimedChallenge())
		{
			return 0;
		}
		return mDuration - activeSeconds;
	}

	#region save game

	/// <summary>
	/// "Type,progress,target,reward,experience,item,acceptedTicks,tutorialType,x,y,z"; the position
	/// is where the quest's balloon floats.
	/// </summary>
	public string SaveToString(Vector3 position)
	{
		string[] values = new string[]
		{
			GetType().ToString(),
			mProgress.ToString(CultureInfo.InvariantCulture),
			targetAmount.ToString(CultureInfo.InvariantCulture),
			rewardAmount.ToString(CultureInfo.InvariantCulture),
			experience.ToString(CultureInfo.InvariantCulture),
			((int)mItem).ToString(CultureInfo.InvariantCulture),
			mActivatedTime.Ticks.ToString(CultureInfo.InvariantCulture),
			tutorialType != null ? tutorialType.ToString() : string.Empty,
			position.x.ToString(CultureInfo.InvariantCulture),
			position.y.ToString(CultureInfo.InvariantCulture),
			position.z.ToString(CultureInfo.InvariantCulture)
		};
		return string.Join(kSeparator.ToString(), values);
	}

	public static Challenge CreateChallengeFromSaveString(string saveString)
	{
		string[] values = saveString.Split(kSeparator);
		Type type = Type.GetType(values[0]);
		if (type == null || !type.IsSubclassOf(typeof(Challenge)) || values.Length < 8)
		{
			Debug.LogWarning("Challenge could not be read from the save game: " + saveString);
			return null;
		}
		Challenge challenge = Activator.CreateInstance(type) as Challenge;
		challenge.mProgress = int.Parse(values[1], CultureInfo.InvariantCulture);
		challenge.targetAmount = int.Parse(values[2], CultureInfo.InvariantCulture);
		challenge.rewardAmount = int.Parse(values[3], CultureInfo.InvariantCulture);
		challenge.experience = int.Parse(values[4], CultureInfo.InvariantCulture);
		challenge.mItem = (ItemEnum)int.Parse(values[5], CultureInfo.InvariantCulture);
		challenge.mActivatedTime = new DateTime(long.Parse(values[6], CultureInfo.InvariantCulture));
		if (!string.IsNullOrEmpty(values[7]))
		{
			challenge.tutorialType = Type.GetType(values[7]);
		}
		return challenge;
	}

	#endregion
}

/// <summary>
/// Quests that pay gems on their schedule of ChallengeController.
/// </summary>
public abstract class GemChallenge : Challenge
{
	public override ChallengeType GetChallengeType()
	{
		return ChallengeType.GemQuest;
	}
}

/// <summary>
/// Quests that pay a shop item.
/// </summary>
public abstract class ItemChallenge : Challenge
{
	public override ChallengeType GetChallengeType()
	{
		return ChallengeType.Item;
	}
}

/// <summary>
/// One step of the adventure book's chain, started by its tutorial and paid with the item of the
/// reward table.
/// </summary>
public abstract class ChallengeAdventure : Challenge
{
	protected ChallengeAdventure(string description, int amount)
	{
		mDescription = description;
		targetAmount = amount;
		experience = 50;
	}

	public override ChallengeType GetChallengeType()
	{
		return ChallengeType.Adventure;
	}

	// Adventure steps are never picked at random.
	public override bool IsAvailable()
	{
		return false;
	}
}
