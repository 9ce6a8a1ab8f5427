/*
 * Base class for tutorial adventures. OnStart refuses to begin below GetMinLevel. FindTarget picks
 * the pooled object of GetTargetObjectType that is nearest the screen's horizontal centre.
 * Subclasses call RegisterForUnlockItem or RegisterForUnlockEnvironment to watch one locked
 * requirement of each kind, and an unlock more than five minutes after registering shows
 * AdventureBookReminder. OnSolved and OnSkip both run ClearRequirements, which unsubscribes
 * pending handlers and finishes a reminder that was shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Adventure : Tutorial
{
	protected Adventure()
	{}

	private const int MINUTES_UNTIL_REMINDER = 5;

	// Member variables required for triggering reminder
	ItemEnum requiredItem = ItemEnum.PlaceHolder;

	/// <summary>
	/// Set only when RequestReminder actually showed the reminder, so ClearRequirements finishes it
	/// only then.
	/// </summary>
	bool requestedReminder = false;

	/// <summary>
	/// Each successful register call overwrites this, so with both an item and an environment
	/// watched, the later registration's time is compared.
	/// </summary>
	System.DateTime mAdventureStarted;

	Environments requiredEnvironment = Environments.kUndefined;

	public static void SpawnMapPiece(Vector3 position)
	{
		GlobalGameObjects.AdventureDisplay.mapPiecesFound++;

		ObjectPool pool = ObjectPool.GetInstance();
		GameObject mapPiece = pool.GetObject(ObjectPool.ObjectType.kPropMapPiece, 0, false, true, position);

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("ResourceSpawned", position);
	}

	protected virtual ObjectPool.ObjectType GetTargetObjectType()
	{
		return ObjectPool.ObjectType.kNone;
	}

	public virtual int GetMinLevel()
	{
		return 0;
	}

	protected void ActivateBounceOnTap()
	{
		HighlightableBounceOnTap bounce = mTarget.GetComponent<HighlightableBounceOnTap>();
		if(bounce != null)
		{
			bounce.enabled = true;
			bounce.AddToInputHandler();
		}
	}

	protected void DeactivateBounceOnTap()
	{
		HighlightableBounceOnTap bounce = mTarget.GetComponent<HighlightableBounceOnTap>();
		if(bounce != null)
		{
			bounce.enabled = false;
			bounce.RemoveFromInputHandler();
		}
	}

	protected override bool OnStart()
	{
		// Example: a minimum of 7 at level 4 starts the level-up adventure and refuses; a minimum
		// of 5 at level 4 only refuses, since that branch needs a minimum above 5.
		if(GlobalGameObjects.PlayerStats.Level < GetMinLevel())
		{
			if(GetMinLevel() > 5)
			{
				GlobalGameObjects.ChallengeController.StartLevelUpAdventure ();
			}
			return false;
		}

		return base.OnStart();
	}

	public override GameObject FindTarget()
	{
		ObjectPool.ObjectType targetType = GetTargetObjectType();
		if(targetType != ObjectPool.ObjectType.kNone)
		{
			// Find the closest target
			List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(targetType);
		
			GameObject nearest = null;
			// Holds the signed offset of the current best object, compared by absolute value.
			float minXDistance = ( float ) float.MaxValue;

			for ( int i = 0; i < objects.Count; i++ )
			{
				GameObject gameObject = objects[ i ];
				if ( gameObject != null )
				{
					// Pixel offset from the screen's horizontal centre; with a width of 1000, x
					// 600 gives 100 and x 450 gives -50, so the second object wins.
					float screenPos = Camera.main.WorldToScreenPoint(gameObject.transform.position).x - Camera.main.pixelWidth / 2;            

					if ( nearest == null || Mathf.Abs(screenPos ) < Mathf.Abs(minXDistance))
					{
						nearest = gameObject;
						minXDistance = screenPos;
					}
				}
			}

			return nearest;
		}

		return base.FindTarget();
	}

	protected void HighlightItem(ItemEnum item)
	{
		List<ItemEnum> list = new List<ItemEnum>(1);
		list.Add(item);
		GlobalGameObjects.ShopHud.HighlightItem(list);
	}

	protected void RegisterForUnlockEnvironment(Environments environment)
	{
		EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
		// Only a locked environment is registered, and only while none is watched, so later calls
		// are ignored until the first one unlocks or is cleared.
		if(manager != null && manager.GetEnvironmentData(environment).GetState() == EnvironmentData.State.kStateLocked && requiredEnvironment == Environments.kUndefined)
		{
			mAdventureStarted = DateTime.Now;
			manager.OnEnvironmentUnlocked += OnEnvironmentUnlocked;
			requiredEnvironment = environment;
		}
	}

	private void OnEnvironmentUnlocked()
	{
		EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
		// The manager's event fires for any unlock, so this checks that the watched environment
		// itself is now unlocked before unsubscribing.
		if(manager != null && manager.GetEnvironmentData(requiredEnvironment).GetState() != EnvironmentData.State.kStateLocked && requiredEnvironment != Environments.kUndefined)
		{
			manager.OnEnvironmentUnlocked -= OnEnvironmentUnlocked;
			requiredEnvironment = Environments.kUndefined;
			RequestReminder();
		}
	}

	protected void RegisterForUnlockItem(ItemEnum itemType)
	{
		ShopItem item = ShopItemHolder.GetInstance().GetItem(itemType);

		// The item is highlighted in the shop even when it is already unlocked or another item is
		// being watched.
		HighlightItem(itemType);
		if(item != null && item.IsLocked() && requiredItem == ItemEnum.PlaceHolder)
		{
			mAdventureStarted = DateTime.Now;
			item.OnItemUnlocked += OnItemUnlocked;
			requiredItem = itemType;
		}
	}

	private void OnItemUnlocked()
	{
		ShopItem item = ShopItemHolder.GetInstance().GetItem(requiredItem);
		if(item != null && !item.IsLocked() && requiredItem != ItemEnum.PlaceHolder)
		{
			item.OnItemUnlocked -= OnItemUnlocked;
			requiredItem = ItemEnum.PlaceHolder;
			RequestReminder();
		}
	}

	//
	// Triggers a reminder if at least a certain amount of time has passed
	// since the Adventure started
	//
	private void RequestReminder()
	{
		// Example: an unlock seven minutes after registering shows the reminder; an unlock after
		// three minutes shows nothing, and the handler is already gone.
		if(mAdventureStarted.AddMinutes(MINUTES_UNTIL_REMINDER) < DateTime.Now)
		{
			TutorialSystem.GetInstance().ShowTutorial<AdventureBookReminder>(null);
			requestedReminder = true;
		}
	}

	//
	// Clears the requirement to put an Adventure in an unfinished state for reminder
	//
	private void ClearRequirements()
	{
		// The handler is unsubscribed only when the manager exists; otherwise requiredEnvironment
		// stays set.
		if(requiredEnvironment != Environments.kUndefined)
		{
			EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
			if(manager != null)
			{
				manager.OnEnvironmentUnlocked -= OnEnvironmentUnlocked;
				requiredEnvironment = Environments.kUndefined;
			}
		}

		if(requiredItem != ItemEnum.PlaceHolder)
		{
			ShopItem item = ShopItemHolder.GetInstance().GetItem(requiredItem);
			item.OnItemUnlocked -= OnItemUnlocked;
			requiredItem = ItemEnum.PlaceHolder;
		}

		if(requestedReminder)
		{
			TutorialSystem.GetInstance().FinishTutorial<AdventureBookReminder>(0, false, null, null);
			requestedReminder = false;
		}
	}

	public override void OnSkip()
	{
		base.OnSkip();
		ClearRequirements();
	}

	public override void OnSolved()
	{
		base.OnSolved();
		ClearRequirements();
	}
}
