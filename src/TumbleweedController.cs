/*
 * Keeps eight pooled tumbleweeds and launches one from the upwind edge whenever a wind-scaled
 * random timer expires. Each frame it also derives the push force and speed cap that Tumbleweed
 * reads. Initialze must run first, caching references and filling the array, after save loading at
 * game start. OnChanged stops spawning and returns the weeds to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Cloud;

public class TumbleweedController: EnvironmentSpecificObject
{
	GameObject[] tumbleweeds;
	public float spawnTimer;
	const int MAX_AMOUNT_TUMBLEWEEDS = 8;
	public float minSpeed{get; private set;}
	public float maxSpeed{get; private set;}
	public float movementFactor { get; private set;}
	
	float minSpeedFactor = 1.25f;
	float maxSpeedFactor = 1.75f;
	WorldConstraints mConstraints;
	CloudMaster mMaster;

	public override void OnChanged()
	{
		// float.MaxValue minus frame times stays huge, so nothing spawns until Initialze resets
		// the timer.
		spawnTimer = float.MaxValue;

		if (tumbleweeds == null)
		{
			return;
		}

		for (int i = 0; i < tumbleweeds.Length; i++)
		{
			if (tumbleweeds[i] != null)
			{
				SaveGameObjectPool optimizer = tumbleweeds[i].GetComponent<SaveGameObjectPool>();

				if (optimizer != null && optimizer.type != ObjectPool.ObjectType.kNone)
				{
					ObjectPool.GetInstance().PoolObject(tumbleweeds[i], optimizer.type, 0, gameObject.activeSelf);
				}
			}
		}
	}
	
	public override void Initialze(bool isGameStart)
	{
		mConstraints = GlobalGameObjects.WorldConstraints;
		mMaster = GlobalGameObjects.CloudMaster;
		minSpeed = minSpeedFactor/30f;
		spawnTimer = 5.0f;

		if (GlobalGameObjects.SaveGameManager != null && isGameStart)
		{
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += OnLoaded;
		}
		else
		{
			OnLoaded();
		}
	}

	private void OnLoaded()
	{
		List<GameObject> list = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTumbleweed);
		
		tumbleweeds = new GameObject[MAX_AMOUNT_TUMBLEWEEDS];

		for (int i = 0; i < tumbleweeds.Length; i++)
		{
			// Pasture weeds are reused first and any beyond eight are left out; missing ones come
			// from the pool far away and hidden.
			if (i < list.Count)
			{
				tumbleweeds[i] = list[i];
				tumbleweeds[i].GetComponent<Tumbleweed>().mController = this;
			}
			else
			{
				GameObject weed = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTumbleweed, 0, false, true, Constant.Vector3.one * 1000);
				weed.GetComponent<Tumbleweed>().mController = this;
				weed.SetActive(false);
				tumbleweeds[i] = weed;
			}
		}
	}
	
	void Update()
	{
		spawnTimer -= Time.deltaTime;

		float polarity = mMaster.windForce < 0 ? -1 : 1;
		// Three times the wind capped at 1.75 in magnitude, signed by direction, e.g. wind -1
		// gives -3 and wind 4 gives 5.25.
		movementFactor = 3*polarity*Mathf.Min(Mathf.Abs(mMaster.windForce), maxSpeedFactor);
		// Lerp clamps its factor: wind 1.5 gives 1.5, magnitude up to 1.25 gives 1.25, and 1.75 or
		// stronger either way gives 1.75.
		maxSpeed = Mathf.Lerp(minSpeedFactor, maxSpeedFactor, 
			(Mathf.Abs(Mathf.Min(mMaster.windForce, maxSpeedFactor)) - minSpeedFactor)/(maxSpeedFactor-minSpeedFactor));

		minSpeed = minSpeedFactor/30f*polarity;

		if (spawnTimer <= 0)
		{
			SetTimer();
			SpawnTumbleweed();
		}
	}

	public void SetTimer()
	{
		float factor = Mathf.Clamp(Mathf.Abs(GlobalGameObjects.CloudMaster.windForce), 1.0f, 5.0f);
		// Stronger wind shortens the wait: wind 2.3 rounds up to 3, giving 5 to 25 seconds; calm
		// wind keeps 15 to 75.
		spawnTimer = Random.Range(15.0f, 75.0f)/Mathf.Ceil(factor);
	}

	public void SpawnTumbleweed()
	{
		if (tumbleweeds == null || tumbleweeds.Length == 0)
		{
			Debug.LogWarning("Tumbleweed array not initialized.");
			return;
		}

		for (int i = 0; i < tumbleweeds.Length; i++)
		{
			if (tumbleweeds[i] != null)
			{
				if (!tumbleweeds[i].activeSelf)
				{
					//If we found an unused tumbleweed, send it to a random spot and turn it on.
					GameObject weed = tumbleweeds[i];

					float spawnOffset = 7.0f;
					
					// Positive wind starts the weed left of the world, otherwise right of it, so
					// it rolls inward; only one hidden weed launches per call.
					if (mMaster.windForce > 0)
					{
						weed.transform.position = new Vector3(mConstraints.worldMin.x - spawnOffset, 0, 
						                                      Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y));
					}
					else
					{
						weed.transform.position = new Vector3(mConstraints.worldMax.x + spawnOffset, 0, 
						                                      Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y));
					}

					weed.SetActive(true);
					return;
				}
			}
			else
			{
				Debug.LogWarning("Tumbleweed " + i + " is null.");
				continue;
			}
		}
	}
}
