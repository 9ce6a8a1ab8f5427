using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sheep of the flock: its needs, mood, wool, age and name. The needs fall over time (the drift
/// of each SheepValue) and the plans of the PlanController answer them; their mood, wool and
/// health effects are applied here every frame.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/FlockSheep")]
public class FlockSheep : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	public enum Needs
	{
		kEat,
		kDrink,
		kEnergy,
		kLove,
		kHeat,
		kPoison,
		kHealth,
		kPlay
	}

	public enum SheepGender
	{
		Male,
		Female
	}

	public const float MOOD_MIN = -100f;
	public const float MOOD_MAX = 100f;
	public const float kHappyStarMood = 50f;

	// Wool grows by this per second (plus the needs' wool effects); mood returns to 0 by kMoodDrift.
	private const float kWoolGrowthPerSecond = 0.1f;
	private const float kMoodDrift = 0.5f;

	public CriticalSheepValue food = new CriticalSheepValue();
	public CriticalSheepValue water = new CriticalSheepValue();
	public EnergySheepValue energy = new EnergySheepValue();
	public SheepValue love = new SheepValue();
	public HeatSheepValue heat = new HeatSheepValue();
	public PoisonSheepValue poison = new PoisonSheepValue();
	public HealthSheepValue health = new HealthSheepValue();
	public PlaySheepValue playValue = new PlaySheepValue();

	/// <summary>
	/// The need that currently holds an attention slot of the SheepNeedManager (null if none).
	/// </summary>
	[System.NonSerialized]
	public SheepValue attentionValue;

	public float mood = 0f;
	public float wool = 0f;
	public SheepGender gender = SheepGender.Female;
	public string Name = string.Empty;

	/// <summary>
	/// How fast the current state spends energy (set by the states, 1 = normal).
	/// </summary>
	[HideInInspector]
	public float energyFactor = 1f;

	/// <summary>
	/// How much a consuming animation (drinking, eating) takes per second.
	/// </summary>
	public float animationConsumeFactor = 2f;

	/// <summary>
	/// Seconds this animal has lived, across growing up and rejuvenating (for the statistics).
	/// </summary>
	public float statisticsLifeTime = 0f;

	public bool isDying { get; private set; }

	private float mLifeTime = 0f;
	private bool mDecreaseValues = true;
	private BaseAnimationController mAnimationController;
	private SheepValue[] mValues;

	#region save game
	[SaveGameValue]
	public float saveFood { get { return food.value; } set { food.value = value; } }
	[SaveGameValue]
	public float saveWater { get { return water.value; } set { water.value = value; } }
	[SaveGameValue]
	public float saveEnergy { get { return energy.value; } set { energy.value = value; } }
	[SaveGameValue]
	public float saveLove { get { return love.value; } set { love.value = value; } }
	[SaveGameValue]
	public float saveHeat { get { return heat.value; } set { heat.value = value; } }
	[SaveGameValue]
	public float savePoison { get { return poison.value; } set { poison.value = value; } }
	[SaveGameValue]
	public float saveHealth { get { return health.value; } set { health.value = value; } }
	[SaveGameValue]
	public float savePlay { get { return playValue.value; } set { playValue.value = value; } }
	[SaveGameValue]
	public float saveMood { get { return mood; } set { mood = value; } }
	[SaveGameValue]
	public float saveWool { get { return wool; } set { wool = value; } }
	[SaveGameValue]
	public SheepGender saveGender { get { return gender; } set { gender = value; } }
	[SaveGameValue]
	public string saveName { get { return Name; } set { Name = value; } }
	[SaveGameValue]
	public float saveLifeTime { get { return mLifeTime; } set { mLifeTime = value; } }
	[SaveGameValue]
	public float saveStatisticsLifeTime { get { return statisticsLifeTime; } set { statisticsLifeTime = value; } }
	// Where it stands, as props keep theirs (PlaceableObject.position): a sheep comes back from the save to its spot.
	[SaveGameValue]
	public Vector3 savePosition { get { return transform.position; } set { transform.position = value; } }
	// What it wears: the colour of its wool and its hat.
	[SaveGameValue]
	public SheepColor saveWoolColor { get { return mAnimationController.GetWoolColorType(); } set { mAnimationController.SetSheepColor(value, true); } }
	[SaveGameValue]
	public (HatSpriteProvider.Hat, AnimatedSprite.HatType) saveHat { get { return (mAnimationController.GetHatSprite(), mAnimationController.GetHatType()); } set { mAnimationController.SetHatSprite(value.Item1, value.Item2); } }
	public void OnLoad(List<System.Type> attributes)
	{
		// The values come back through the properties above; a mood from an older save may lie outside today's range.
		mood = Mathf.Clamp(mood, MOOD_MIN, MOOD_MAX);
	}
	#endregion

	/// <summary>
	/// Mood as the animations see it: a poisoned sheep always looks unhappy.
	/// </summary>
	public float moodModified
	{
		get
		{
			if (poison.isPoisoned)
			{
				return Mathf.Min(mood, SheepValue.LIMIT_LOW - 1f);
			}
			return mood;
		}
	}

	private void Awake()
	{
		InitValues();
	}

	private void InitValues()
	{
		if (mValues != null)
		{
			return;
		}

		mAnimationController = GetComponent<BaseAnimationController>();

		// Falling needs (per second); health and poison only drift back up to 0.
		SetupValue(food, Needs.kEat, -0.35f);
		SetupValue(water, Needs.kDrink, -0.45f);
		SetupValue(energy, Needs.kEnergy, -0.25f);
		SetupValue(love, Needs.kLove, -0.15f);
		SetupValue(heat, Needs.kHeat, 0f);
		SetupValue(poison, Needs.kPoison, 1f);
		SetupValue(health, Needs.kHealth, 0.25f);
		SetupValue(playValue, Needs.kPlay, -0.3f);

		mValues = new SheepValue[] { food, water, energy, love, heat, poison, health, playValue };
	}

	private static void SetupValue(SheepValue value, Needs need, float changeOverTime)
	{
		value.need = need;
		value.defaultValue = 0f;
		value.defaultSpeed = 1f;
		value.defaultValueChangeOverTimeTarget = changeOverTime;
		value.Reset();
	}

	private void Update()
	{
		if (isDying)
		{
			return;
		}

		float dt = Time.deltaTime;
		mLifeTime += dt;
		statisticsLifeTime += dt;

		float moodChange = 0f;
		float woolChange = 0f;
		float healthChange = 0f;

		for (int i = 0; i < mValues.Length; i++)
		{
			SheepValue v = mValues[i];
			v.valueInLastFrame = v.value;

			// The state's energy factor scales how fast energy is spent.
			float factor = (v == energy) ? energyFactor : 1f;
			v.Update(dt * v.speed * factor, mDecreaseValues);

			moodChange += v.moodChange;
			woolChange += v.woolChange;
			healthChange += v.healthChange;
		}

		// Without effects the mood slowly returns to 0.
		if (moodChange == 0f)
		{
			mood = Mathf.MoveTowards(mood, 0f, kMoodDrift * dt);
		}
		else
		{
			mood = Mathf.Clamp(mood + moodChange * dt, MOOD_MIN, MOOD_MAX);
		}

		if (!IsBaby())
		{
			wool = Mathf.Max(0f, wool + (kWoolGrowthPerSecond + woolChange) * dt);
		}

		health.value += healthChange * dt;

		if (health.value <= SheepValue.LIMIT_MIN)
		{
			Die();
		}
	}

	public bool IsBaby()
	{
		if (mAnimationController == null)
		{
			mAnimationController = GetComponent<BaseAnimationController>();
		}
		return mAnimationController != null && mAnimationController.isBaby;
	}

	public void SetLifeTime(float lifeTime)
	{
		mLifeTime = lifeTime;
	}

	public float GetLifeTime()
	{
		return mLifeTime;
	}

	public WoolSizeController.WoolSize GetWoolSize()
	{
		WoolSizeController woolSize = GetComponent<WoolSizeController>();
		return woolSize != null ? woolSize.GetWoolSize() : WoolSizeController.WoolSize.kSizeNaked;
	}

	/// <summary>
	/// A happy sheep that is not busy with something it may not leave can give a happy star.
	/// </summary>
	public bool CanSpawnHappyStar()
	{
		if (isDying || mood < kHappyStarMood)
		{
			return false;
		}

		SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
		ISheepState current = stateMachine != null ? stateMachine.GetCurrentState() : null;
		return current == null || current.CanBeAborted(ISheepState.AbortType.kAbortByState);
	}

	/// <summary>
	/// The needs whose value is below the threshold, the most pressing first; null if there are none.
	/// </summary>
	public List<Needs> GetNeedsByImportance(float threshold)
	{
		InitValues();

		List<SheepValue> below = new List<SheepValue>();
		for (int i = 0; i < mValues.Length; i++)
		{
			if (mValues[i].value < threshold)
			{
				below.Add(mValues[i]);
			}
		}

		if (below.Count == 0)
		{
			return null;
		}

		// Important needs come first, then the lower value.
		below.Sort(delegate(SheepValue a, SheepValue b)
		{
			bool ia = a.IsImportant();
			bool ib = b.IsImportant();
			if (ia != ib)
			{
				return ia ? -1 : 1;
			}
			return a.value.CompareTo(b.value);
		});

		List<Needs> needs = new List<Needs>(below.Count);
		for (int i = 0; i < below.Count; i++)
		{
			needs.Add(below[i].need);
		}
		return needs;
	}

	public SheepValue GetValue(Needs need)
	{
		InitValues();
		for (int i = 0; i < mValues.Length; i++)
		{
			if (mValues[i].need == need)
			{
				return mValues[i];
			}
		}
		return null;
	}

	public void StopDecreasingValues()
	{
		mDecreaseValues = false;
	}

	public void StartDecreasingValues()
	{
		mDecreaseValues = true;
	}

	/// <summary>
	/// A baby becomes an adult: a new adult sheep takes its place with its values, look and name.
	/// </summary>
	public GameObject GrowUp()
	{
		if (!IsBaby() || isDying)
		{
			return null;
		}

		GameObject adult = GlobalGameObjects.SheepSpawner.SpawnSheep(transform.position, false);
		CopyTo(adult.GetComponent<FlockSheep>());

		BaseAnimationController babyAnim = GetComponent<BaseAnimationController>();
		BaseAnimationController adultAnim = adult.GetComponent<BaseAnimationController>();
		adultAnim.SetSheepColor(babyAnim.GetWoolColorType(), true);
		adultAnim.SetHatSprite(babyAnim.GetHatSprite(), babyAnim.GetHatType());

		SheepMover mover = GetComponent<SheepMover>();
		if (mover != null)
		{
			adult.GetComponent<SheepMover>().TurnAround(mover.IsFlipped(), true, null);
		}

		TutorialSystem.GetInstance().OnObjectRemoved(gameObject, adult);
		GlobalGameObjects.FlockManager.RemoveSheep(this);
		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kSheepBaby);
		return adult;
	}

	private void CopyTo(FlockSheep other)
	{
		other.InitValues();
		other.Name = Name;
		other.gender = gender;
		other.food.value = food.value;
		other.water.value = water.value;
		other.energy.value = energy.value;
		other.love.value = love.value;
		other.heat.value = heat.value;
		other.poison.value = poison.value;
		other.health.value = health.value;
		other.playValue.value = playValue.value;
		other.mood = mood;
		other.statisticsLifeTime = statisticsLifeTime;
	}

	/// <summary>
	/// Health has run out: the sheep leaves the flock and a dying sheep takes its place.
	/// </summary>
	public void Die()
	{
		if (isDying)
		{
			return;
		}
		isDying = true;

		PlanController planController = GetComponent<PlanController>();
		if (planController != null)
		{
			planController.OnDeactivated();
		}

		SheepSoundController sound = GetComponent<SheepSoundController>();
		if (sound != null)
		{
			sound.PlaySound(SheepSoundController.SheepSoundType.kDying);
		}

		ObjectPool pool = ObjectPool.GetInstance();
		GameObject dying = pool.GetObject(ObjectPool.ObjectType.kSheepDying, 0, false, true, transform.position);
		if (dying != null)
		{
			dying.transform.localScale = transform.localScale;
		}

		// The flock remembers its dead: the sheep's name goes on a tombstone where it died.
		if (GlobalGameObjects.TombstoneManager != null)
		{
			GlobalGameObjects.TombstoneManager.PlaceTombstone(transform.position, Name, gender);
		}
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject, null);
		GlobalGameObjects.FlockManager.RemoveSheep(this);
		pool.PoolObject(gameObject, IsBaby() ? ObjectPool.ObjectType.kSheepBaby : ObjectPool.ObjectType.kSheepAdult);
	}

	#region IPoolable implementation
	/// <summary>
	/// A sheep handed out by the pool starts as a new animal; loaders and spawners set its values
	/// afterwards.
	/// </summary>
	public void OnActivated()
	{
		InitValues();
		for (int i = 0; i < mValues.Length; i++)
		{
			mValues[i].Reset();
		}
		mood = 0f;
		wool = 0f;
		mLifeTime = 0f;
		statisticsLifeTime = 0f;
		energyFactor = 1f;
		mDecreaseValues = true;
		attentionValue = null;
		isDying = false;
		gender = Random.value < 0.5f ? SheepGender.Male : SheepGender.Female;
		GlobalGameObjects.FlockManager.AddSheep(this);
	}

	public void OnDeactivated()
	{
		GlobalGameObjects.FlockManager.RemoveSheep(this);
	}

	public void OnCreated()
	{
		InitValues();
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
