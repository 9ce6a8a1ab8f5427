/*
 * Runs tester cheats from keys. Each frame Update first runs every key queued by the cheat window,
 * then polls the fifteen key fields, and both paths go through RunCheat. RunCheat matches the key
 * against those fields in a fixed else-if order and calls straight into the global game managers.
 * Nothing runs while mEnabled is false, and only EnableCheats changes it. The HUD and challenge
 * toggles keep their flags here, so each press flips the previous state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keys for testers that change the game at once: spawn and kill sheep, spawn and remove plants,
/// strike lightning, grow fruit, add a level, unlock everything, enlarge the pasture and more.
/// A key works when pressed, or when the cheat window queues it. Off until EnableCheats.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Manager/Cheats")]
public class Cheats : MonoBehaviour
{
	/// <summary>
	/// RunCheat checks these fields in this order, so if two fields hold the same key, the earlier
	/// cheat runs, once for each field that holds the key.
	/// </summary>
	public KeyCode keyToSpawnSheep = KeyCode.S;
	public KeyCode keyToKillSheep = KeyCode.K;
	public KeyCode keyToSpawnHeart = KeyCode.H;
	public KeyCode keyToSpawnHappyStarsFromSheep = KeyCode.J;
	public KeyCode keyToSpawnEachConsumable = KeyCode.C;
	public KeyCode keyToRemoveAllConsumables = KeyCode.R;
	public KeyCode keyToSpawnThunderCloud = KeyCode.T;
	public KeyCode keyToGrowFruits = KeyCode.F;
	public KeyCode keyToStartChallenge = KeyCode.Q;
	public KeyCode keyToAddLevel = KeyCode.L;
	public KeyCode keyToUnlockAllItems = KeyCode.U;
	public KeyCode keyToIncreasePasture = KeyCode.P;
	public KeyCode keyToMakeNeedsAppear = KeyCode.N;
	public KeyCode keyToHideHud = KeyCode.G;
	public KeyCode keyToHideChallenges = KeyCode.B;

	// Keys pressed through the cheat window, run on the next frame.
	public Queue<KeyCode> CheatQueue = new Queue<KeyCode>();

	/// <summary>
	/// The list that both the spawn and the remove cheats walk; spawning places one object of each
	/// type.
	/// </summary>
	private static readonly ObjectPool.ObjectType[] kConsumableTypes =
	{
		ObjectPool.ObjectType.kConsumableGrass,
		ObjectPool.ObjectType.kConsumableFlower,
		ObjectPool.ObjectType.kConsumableMushroom,
		ObjectPool.ObjectType.kConsumableHerb,
		ObjectPool.ObjectType.kConsumableClover
	};
	// Happy stars dropped per sheep.
	private const int kHappyStarsPerSheep = 1;
	// Need values set to this much make each sheep ask for food and water.
	private const float kNeedValue = 5f;

	private bool mEnabled = false;
	/// <summary>
	/// Both start false, so the first press of either toggle hides its part.
	/// </summary>
	private bool mHudHidden = false;
	private bool mChallengesHidden = false;

	/// <summary>
	/// Turning cheats off empties the queue, so keys queued while they were on do not fire after
	/// they are turned on again.
	/// </summary>
	public void EnableCheats(bool enable)
	{
		mEnabled = enable;
		if (!enable)
		{
			CheatQueue.Clear();
		}
	}

	void Update()
	{
		if (!mEnabled)
		{
			return;
		}
		// The whole queue is drained in one frame, before the polled keys.
		while (CheatQueue.Count > 0)
		{
			RunCheat(CheatQueue.Dequeue());
		}
		// The array is rebuilt every frame, so a key changed in the inspector takes effect at
		// once.
		KeyCode[] keys = GetKeys();
		for (int i = 0; i < keys.Length; i++)
		{
			if (Input.GetKeyDown(keys[i]))
			{
				RunCheat(keys[i]);
			}
		}
	}

	private KeyCode[] GetKeys()
	{
		return new KeyCode[] { keyToSpawnSheep, keyToKillSheep, keyToSpawnHeart, keyToSpawnHappyStarsFromSheep, keyToSpawnEachConsumable,
			keyToRemoveAllConsumables, keyToSpawnThunderCloud, keyToGrowFruits, keyToStartChallenge, keyToAddLevel, keyToUnlockAllItems,
			keyToIncreasePasture, keyToMakeNeedsAppear, keyToHideHud, keyToHideChallenges };
	}

	private void RunCheat(KeyCode key)
	{
		if (key == keyToSpawnSheep)
		{
			// The spot has height 0, because GetRandomPastureSpot does not look up the ground.
			GlobalGameObjects.SheepSpawner.SpawnSheep(GetRandomPastureSpot(), true);
		}
		else if (key == keyToKillSheep)
		{
			FlockSheep sheep = GetRandomSheep();
			if (sheep != null)
			{
				sheep.Die();
			}
		}
		else if (key == keyToSpawnHeart)
		{
			FlockSheep sheep = GetRandomSheep();
			// The heart appears above a random sheep, or at a random spot at height 0 when the
			// flock is empty.
			Vector3 position = sheep != null ? sheep.transform.position + Checkmark.OFFSET_SHEEP : GetRandomPastureSpot();
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart, 0, false, true, position);
		}
		else if (key == keyToSpawnHappyStarsFromSheep)
		{
			List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
			for (int i = 0; i < flock.Count; i++)
			{
				ResourceManager.SpawnResources(Resource.HappyStars, kHappyStarsPerSheep, flock[i].transform.position + Checkmark.OFFSET_SHEEP);
			}
		}
		else if (key == keyToSpawnEachConsumable)
		{
			for (int i = 0; i < kConsumableTypes.Length; i++)
			{
				Vector3 position = GetRandomPastureSpot();
				// Consumables are set onto the ground, unlike sheep and hearts.
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
				ObjectPool.GetInstance().GetObject(kConsumableTypes[i], 0, true, true, position);
			}
		}
		else if (key == keyToRemoveAllConsumables)
		{
			ObjectPool pool = ObjectPool.GetInstance();
			for (int i = 0; i < kConsumableTypes.Length; i++)
			{
				// A copy, as pooling takes each object out of the list.
				List<GameObject> objects = new List<GameObject>(pool.GetObjectsInPasture(kConsumableTypes[i]));
				for (int j = 0; j < objects.Count; j++)
				{
					pool.PoolObject(objects[j], kConsumableTypes[i]);
				}
			}
		}
		else if (key == keyToSpawnThunderCloud)
		{
			LightningController lightning = GlobalGameObjects.LightningController;
			if (lightning != null)
			{
				lightning.Strike(lightning.GetRandomPastureSpot());
			}
		}
		else if (key == keyToGrowFruits)
		{
			GrowAllFruits();
		}
		else if (key == keyToStartChallenge)
		{
			FlockSheep sheep = GetRandomSheep();
			if (sheep != null)
			{
				GlobalGameObjects.ChallengeController.ActivateChallengeForSheep(sheep.gameObject);
			}
		}
		else if (key == keyToAddLevel)
		{
			PlayerStats stats = GlobalGameObjects.PlayerStats;
			// Adding exactly the experience that is left reaches the next level. For example, with
			// 40 left the cheat adds 40.
			stats.Experience += stats.GetExperienceLeftForLevelUp();
		}
		else if (key == keyToUnlockAllItems)
		{
			ShopItem[] items = GlobalGameObjects.ShopItemHolder.GetAllShopItems();
			for (int i = 0; i < items.Length; i++)
			{
				items[i].isLocked = false;
			}
			// The shop shows the new unlock states only after this refresh.
			GlobalGameObjects.ShopItemHolder.RefreshAllItems();
		}
		else if (key == keyToIncreasePasture)
		{
			PastureLimitter limitter = GlobalGameObjects.PastureLimitter;
			// The pasture grows right until the right limit reaches maxIncreasesRight, then it
			// grows left. For example, with a maximum of 3, the first three presses widen the
			// right side and later presses widen the left.
			if (limitter.GetCurrentLimitRight() < limitter.maxIncreasesRight)
			{
				limitter.IncreasePasture(PastureLimitter.PastureSide.kRight);
			}
			else
			{
				limitter.IncreasePasture(PastureLimitter.PastureSide.kLeft);
			}
		}
		else if (key == keyToMakeNeedsAppear)
		{
			List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
			for (int i = 0; i < flock.Count; i++)
			{
				// Both needs are set for every sheep in the flock; an empty flock does nothing.
				flock[i].food.value = kNeedValue;
				flock[i].water.value = kNeedValue;
			}
		}
		else if (key == keyToHideHud)
		{
			mHudHidden = !mHudHidden;
			// The shop moves into the screen only when the HUD is shown again.
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(!mHudHidden);
			if (mHudHidden)
			{
				GlobalGameObjects.ResourceDisplay.HideAllResources();
			}
			else
			{
				GlobalGameObjects.ResourceDisplay.ShowAllResources();
			}
		}
		else if (key == keyToHideChallenges)
		{
			// Challenge balloons and marks hang below the challenge controller.
			mChallengesHidden = !mChallengesHidden;
			Transform challenges = GlobalGameObjects.ChallengeController.transform;
			for (int i = 0; i < challenges.childCount; i++)
			{
				// Only the children that exist now are switched; balloons added later keep their
				// own active state.
				challenges.GetChild(i).gameObject.SetActive(!mChallengesHidden);
			}
		}
	}

	/// <summary>
	/// Every growing fruit on every tree is grown at once, and the trees can be tapped.
	/// </summary>
	private void GrowAllFruits()
	{
		// Only active trees in the scene are found.
		FruitTree[] trees = FindObjectsOfType<FruitTree>();
		for (int i = 0; i < trees.Length; i++)
		{
			bool grown = false;
			for (int j = 0; j < trees[i].fruits.Length; j++)
			{
				if (trees[i].fruits[j].GetState() == Fruit.FruitState.kGrowing)
				{
					// Only fruits that are still growing get the call; fruits in other states are
					// left alone.
					trees[i].fruits[j].Grow(0.01f);
					grown = true;
				}
			}
			InputHandler input = trees[i].GetComponent<InputHandler>();
			if (grown && input != null)
			{
				// The priority is raised only on trees where at least one fruit grew, which makes
				// them tappable.
				input.SetPriority(InputHandler.PRIORITY_INGAME_SHEEP);
			}
		}
	}

	private FlockSheep GetRandomSheep()
	{
		List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
		// The int overload of Random.Range excludes its maximum, so the index lies between 0 and
		// Count - 1.
		return flock.Count > 0 ? flock[Random.Range(0, flock.Count)] : null;
	}

	private Vector3 GetRandomPastureSpot()
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		// The constraints' 2D y range is used as the depth z, and the height stays 0.
		return new Vector3(Random.Range(constraints.worldMin.x, constraints.worldMax.x), 0f, Random.Range(constraints.worldMin.y, constraints.worldMax.y));
	}
}
