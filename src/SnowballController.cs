using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// A sheep frozen into a snowball in winter. It wobbles now and then and thaws after a while; a
/// lightning strike frees the sheep at once. Snowballs can be stacked into a snowman: the one on
/// top rides on the one below until it is dragged away. The sheep inside keeps its name, gender
/// and age, which are saved.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SnowballController")]
public class SnowballController : MonoBehaviour, ISavegameSerializeable
{
	public class SheepData
	{
		public string name = string.Empty;
		public FlockSheep.SheepGender gender = FlockSheep.SheepGender.Female;
		// Seconds the sheep has lived, frozen time included.
		public float sheepAge;
	}

	// A grabbed snowball has at least this long left before it thaws, so it never thaws in hand.
	private const float kMinTimeLeftWhenGrabbed = 5f;
	// Two snowballs never start wobbling closer together than this.
	private const float kMinTimeBetweenWobbles = 0.5f;
	private const float kWobbleDuration = 0.6f;
	private const float kWobbleAngle = 8f;

	public bool isBabySnowball = false;
	// Seconds until the sheep thaws out by itself.
	public float thawDuration = 120f;
	public float minTimeBetweenWobbles = 4f;
	public float maxTimeBetweenWobbles = 10f;
	// Height of this snowball, where a stacked one sits.
	public float stackHeight = 0.6f;
	[SoundGroup]
	public string wobbleSound = "SnowballWobble";

	public SheepData sheepData = null;

	// The time at which the last scheduled wobble of any snowball starts.
	private static float sLastScheduledWobble = float.MinValue;

	private float mTimer = 0f;
	private float mWobbleTime;
	private SnowballController mChild;
	private SnowballController mParent;
	// Where a stacked snowball hung before it was put on top of another.
	private Transform mFormerParent;
	private IEnumerator mWobbleAction;

	#region savegame
	[SaveGameValue]
	public string _sheepName
	{
		get { return sheepData != null ? sheepData.name : string.Empty; }
		set { GetOrCreateSheepData().name = value; }
	}

	[SaveGameValue]
	public FlockSheep.SheepGender _sheepGender
	{
		get { return sheepData != null ? sheepData.gender : FlockSheep.SheepGender.Female; }
		set { GetOrCreateSheepData().gender = value; }
	}

	[SaveGameValue]
	public float _sheepAge
	{
		get { return sheepData != null ? sheepData.sheepAge : 0f; }
		set { GetOrCreateSheepData().sheepAge = value; }
	}

	[SaveGameValue]
	public float _timer
	{
		get { return mTimer; }
		set { mTimer = value; }
	}
	#endregion

	/// <summary>
	/// Forgets the wobble schedule of the previous scene.
	/// </summary>
	public static void Reset()
	{
		sLastScheduledWobble = float.MinValue;
	}

	void OnEnable()
	{
		SetNewRandomWobbleTime();
	}

	public void OnLoad(List<System.Type> attributes)
	{
		SetNewRandomWobbleTime();
	}

	void Update()
	{
		if (sheepData != null)
		{
			sheepData.sheepAge += Time.deltaTime;
		}
		mTimer += Time.deltaTime;
		if (mTimer >= thawDuration)
		{
			PopOut();
			return;
		}
		if (Time.time >= mWobbleTime)
		{
			Wobble();
			SetNewRandomWobbleTime();
		}
	}

	public bool IsBaby()
	{
		return isBabySnowball;
	}

	/// <summary>
	/// Keeps the snowball from thawing while it is held.
	/// </summary>
	public void ClampTimer()
	{
		mTimer = Mathf.Min(mTimer, thawDuration - kMinTimeLeftWhenGrabbed);
	}

	/// <summary>
	/// The next wobble comes after a random time, but not at the same moment as another snowball's.
	/// </summary>
	public void SetNewRandomWobbleTime()
	{
		mWobbleTime = Mathf.Max(Time.time + Random.Range(minTimeBetweenWobbles, maxTimeBetweenWobbles), sLastScheduledWobble + kMinTimeBetweenWobbles);
		sLastScheduledWobble = mWobbleTime;
	}

	public void OnTapped()
	{
		Wobble();
		SetNewRandomWobbleTime();
	}

	/// <summary>
	/// Puts child on top of this snowball; it rides along until it is unstacked.
	/// </summary>
	public void SetChild(SnowballController child)
	{
		if (child == null || child == this || mChild != null)
		{
			return;
		}
		child.UnStack();
		mChild = child;
		child.mParent = this;
		child.mFormerParent = child.transform.parent;
		child.transform.parent = transform;
		child.transform.localPosition = new Vector3(0f, stackHeight / Mathf.Max(transform.localScale.y, 0.0001f), -0.01f);
		PhysicObject physics = child.GetComponent<PhysicObject>();
		if (physics != null)
		{
			physics.Sleep();
			physics.PerformUpdate(false);
		}
	}

	/// <summary>
	/// Takes this snowball off the one it sits on.
	/// </summary>
	public void UnStack()
	{
		if (mParent == null)
		{
			return;
		}
		mParent.mChild = null;
		mParent = null;
		transform.parent = mFormerParent;
	}

	/// <summary>
	/// Lightning warms the frozen sheep out of the snow.
	/// </summary>
	public void HitByThunder()
	{
		PopOut();
	}

	/// <summary>
	/// The sheep comes out where the snowball stood; a snowball on top falls down.
	/// </summary>
	private void PopOut()
	{
		Vector3 position = transform.position;
		if (mChild != null)
		{
			SnowballController child = mChild;
			child.UnStack();
			PhysicObject physics = child.GetComponent<PhysicObject>();
			if (physics != null)
			{
				physics.PerformUpdate(true);
				physics.WakeUp();
			}
		}
		UnStack();

		SheepSpawner spawner = GlobalGameObjects.SheepSpawner;
		GameObject sheep = isBabySnowball ? spawner.SpawnBabySheep(position, false) : spawner.SpawnSheep(position, false);
		if (sheep != null && sheepData != null)
		{
			FlockSheep flockSheep = sheep.GetComponent<FlockSheep>();
			flockSheep.Name = sheepData.name;
			flockSheep.gender = sheepData.gender;
			flockSheep.statisticsLifeTime = sheepData.sheepAge;
		}
		ObjectPool pool = ObjectPool.GetInstance();
		pool.GetObject(ObjectPool.ObjectType.kSheepSnowballPopoutParticle, 0, false, false, position);

		sheepData = null;
		mTimer = 0f;
		pool.TryToPoolObject(gameObject);
	}

	private void Wobble()
	{
		if (mWobbleAction != null)
		{
			StopCoroutine(mWobbleAction);
		}
		MasterAudio.PlaySound3DAtTransform(wobbleSound, transform);
		mWobbleAction = WobbleAnimation();
		StartCoroutine(mWobbleAction);
	}

	private IEnumerator WobbleAnimation()
	{
		float timer = 0f;
		while (timer < kWobbleDuration)
		{
			timer += Time.deltaTime;
			float t = Mathf.Clamp01(timer / kWobbleDuration);
			// Two swings that die down.
			float angle = Mathf.Sin(t * Mathf.PI * 4f) * kWobbleAngle * (1f - t);
			transform.localRotation = Quaternion.Euler(0f, 0f, angle);
			yield return null;
		}
		transform.localRotation = Quaternion.identity;
		mWobbleAction = null;
	}

	private SheepData GetOrCreateSheepData()
	{
		if (sheepData == null)
		{
			sheepData = new SheepData();
		}
		return sheepData;
	}
}
