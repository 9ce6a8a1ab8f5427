using System.Collections.Generic;
using UnityEngine;
using Cloud;

[System.Serializable]
public class WeatherSettings
{
	public float cloudFactor;
	public float maxWindSpeed;
	public float minWindSpeed;
	public bool canSpawnConsumables;
	public float mushroomSpawnRate;
	public float flowerSpawnRate;
	public float maxDuration;
	public float minDuration;
	public float probability;
	public int minLevel;
}
/// <summary>
/// Weather controller.
/// Handles what the current weather in the world is.
/// Weather affects how clouds look, how the wind works but also how our sheep react and it changes dynamics in the world.
/// e.g.: Rain makes grass grow faster, seed sources spread faster during rain.
/// </summary>
public class WeatherController: MonoBehaviour, ISavegameSerializeable
{
	public enum WeatherCondition
	{
		kNormal,
		kStorm,
		kDrought,
		kSpring,
		kFall
	}
	
	[HideInInspector]
	public WeatherSettings[] weatherSettings;
	
	WeatherCondition mCurrentWeatherCondition;
	float mTimeUntilNextWeatherChange;
	
	CloudDensityController mCloudDensityController;
	CloudMaster mCloudMaster;
	ConsumablesSpawnManager mConsumableSpawnManager;
	bool mInitialized = false;

	#region savegame
	// State
	[SaveGameValue]
	public WeatherCondition _currentWeatherCondition
	{
		get
		{
			return mCurrentWeatherCondition;
		}
		set
		{
			mCurrentWeatherCondition = value;
		}
	}
	[SaveGameValue]
	public float _timeToWeatherChange
	{
		get
		{
			return mTimeUntilNextWeatherChange;
		}
		set
		{
			mTimeUntilNextWeatherChange = value;
		}
	}
	#endregion

	void Start()
	{
		Init();
	}

	private void Init()
	{
		if(mInitialized){
			return;
		}
		mInitialized = true;
 		mCloudDensityController = GlobalGameObjects.CloudDensityController;
		mCloudMaster = GlobalGameObjects.CloudMaster;
		mConsumableSpawnManager = GlobalGameObjects.ConsumablesSpawnManager;
	}

	/// <summary>
	/// Spawn data is reset first, then scaled by the weather rates, which must not be zero.
	/// </summary>
	public void SetWeather(WeatherCondition weather)
	{
		mConsumableSpawnManager.ResetConsumableSpawnData();
		WeatherSettings weatherSetting = weatherSettings[(int)weather];
		
		//Modify the values in the other components
		mCloudDensityController.cloudTargetAmount = Mathf.RoundToInt(weatherSetting.cloudFactor * CloudDensityController.DEFAULT_CLOUD_AMOUNT);
		mCloudMaster.minWindForce = weatherSetting.minWindSpeed;
		mCloudMaster.maxWindForce = weatherSetting.maxWindSpeed;

		if (!weatherSetting.canSpawnConsumables)
		{
			mConsumableSpawnManager.PreventSpawnOfConsumables();
		}
		else
		{
			mConsumableSpawnManager.EnableSpawnOfConsumables(); 
		}

		ConsumablesSpawnManager.ConsumableSpawnData data = mConsumableSpawnManager.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableMushroom);
		// A rate of 2 halves both spawn intervals and doubles the object cap.
		mConsumableSpawnManager.mushrooms.maxTimeBetweenSpawns = data.maxTimeBetweenSpawns/(weatherSetting.mushroomSpawnRate);
		mConsumableSpawnManager.mushrooms.minTimeBetweenSpawns = data.minTimeBetweenSpawns/(weatherSetting.mushroomSpawnRate);

		//Kind of a hack because I know that spawn data is always reset except for drought...
		mConsumableSpawnManager.mushrooms.minSheepForSpawnRate = data.minSheepForSpawnRate * (weatherSetting.mushroomSpawnRate > 1 ? 0 : 1);
		mConsumableSpawnManager.mushrooms.maxObjects = Mathf.RoundToInt(data.maxObjects*weatherSetting.mushroomSpawnRate);

		data = mConsumableSpawnManager.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableFlower);
		mConsumableSpawnManager.flowers.maxTimeBetweenSpawns = data.maxTimeBetweenSpawns/(weatherSetting.flowerSpawnRate);
		mConsumableSpawnManager.flowers.minTimeBetweenSpawns = data.minTimeBetweenSpawns/(weatherSetting.flowerSpawnRate);
		
		//Kind of a hack because I know that spawn data is always reset except for drought...
		mConsumableSpawnManager.flowers.minSheepForSpawnRate = data.minSheepForSpawnRate * (weatherSetting.flowerSpawnRate > 1 ? 0 : 1);
		mConsumableSpawnManager.flowers.maxObjects = Mathf.RoundToInt(data.maxObjects*weatherSetting.flowerSpawnRate);

		mCurrentWeatherCondition = weather;
		// Starts a new random duration; Update only falls back to its own timer when this one did
		// not get set.
		mTimeUntilNextWeatherChange = Random.Range(weatherSettings[(int) weather].minDuration, weatherSettings[(int) weather].maxDuration);
	}

	void Update()
	{
		//Update timer, -> Change weather.
		mTimeUntilNextWeatherChange -= Time.deltaTime;

		if (mTimeUntilNextWeatherChange <= 0.0f)
		{
			// Before the thunder cloud tutorial is finished the weather stays the same and only
			// the timer restarts.
			if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
			{
				SetWeather(SelectNextWeather());
			}

			if (mTimeUntilNextWeatherChange <= 0.0f)
			{
				mTimeUntilNextWeatherChange = Random.Range(weatherSettings[(int) mCurrentWeatherCondition].minDuration,
					weatherSettings[(int) mCurrentWeatherCondition].maxDuration);
			}
		}
	}
	
	/// <summary>
	/// Selects the next weather.
	/// </summary>
	/// <returns>The next weather.</returns>
	/// <description>
	/// Does a stochastical plan selection of the next weather.
	/// Ensures that the same Weather Condition can not be selected again.
	/// </description>
	WeatherCondition SelectNextWeather()
	{
		// Total weight of allowed weathers: the current one and any above the player's level are
		// excluded.
		float sum = 0.0f;

		for (int i = 0; i < weatherSettings.Length; i++)
		{
			if(i == (int) mCurrentWeatherCondition || weatherSettings[i].minLevel > GlobalGameObjects.PlayerStats.Level)
				continue;
			sum += weatherSettings[i].probability;
		}
		
		// Picks a point within the total weight, so each allowed weather wins in proportion to its
		// probability.
		float point = Random.Range(0.0f, sum);
		
		for (int i = 0; i < weatherSettings.Length; i++)
		{
			if(i == (int) mCurrentWeatherCondition || weatherSettings[i].minLevel > GlobalGameObjects.PlayerStats.Level)
				continue;
			point -= weatherSettings[i].probability;
			
			if(point <= 0.0f)
			{
				return (WeatherCondition) i;
			}
		}
		
		// Reached only when no weather is allowed, and then kNormal is returned even if it is
		// current.
		return WeatherCondition.kNormal;
	}

	/// <summary>
	/// Loading can happen before Start, so Init runs here; reapplying the saved weather also
	/// replaces the saved timer with a new one.
	/// </summary>
	public void OnLoad(List<System.Type> attributes)
	{
		Init();
		if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
		{
			SetWeather(mCurrentWeatherCondition);
		}
	}
}
