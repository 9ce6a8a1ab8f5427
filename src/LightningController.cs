using UnityEngine;

/// <summary>
/// Lets lightning strike the pasture. Each strike gets its own identifier and hits every thunder
/// target within strikeRadius of the spot; targets pass it on as chain lightning. In a storm it
/// strikes on its own now and then, once the thunder cloud tutorial is done.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/LightningController")]
public class LightningController : MonoBehaviour
{
	public float strikeRadius = 0.75f;
	// Seconds between two strikes in a storm.
	public float minTimeBetweenStrikes = 8f;
	public float maxTimeBetweenStrikes = 20f;

	private int mNextIdentifier = 0;
	private float mTimer;

	void Start()
	{
		mTimer = Random.Range(minTimeBetweenStrikes, maxTimeBetweenStrikes);
	}

	void Update()
	{
		WeatherController weather = GlobalGameObjects.Weathercontroller;
		if (weather == null || weather._currentWeatherCondition != WeatherController.WeatherCondition.kStorm
			|| !TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
		{
			return;
		}
		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mTimer = Random.Range(minTimeBetweenStrikes, maxTimeBetweenStrikes);
			Strike(GetRandomPastureSpot());
		}
	}

	/// <summary>
	/// Strikes the ground at position (x and z) and returns the number of targets hit.
	/// </summary>
	public int Strike(Vector3 position)
	{
		int identifier = mNextIdentifier++;
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		int hits = 0;
		Collider[] colliders = Physics.OverlapSphere(position, strikeRadius);
		for (int i = 0; i < colliders.Length; i++)
		{
			ThunderTarget target = colliders[i].GetComponent<ThunderTarget>();
			if (target == null)
			{
				target = ThunderTarget.GetThunderTargetFromCollider(colliders[i]);
			}
			if (target != null && target.enabled && target.IsValidTargetForThunder(identifier))
			{
				target.OnHitByThunder(identifier);
				hits++;
			}
		}
		return hits;
	}

	public Vector3 GetRandomPastureSpot()
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		return new Vector3(Random.Range(constraints.worldMin.x, constraints.worldMax.x), 0f, Random.Range(constraints.worldMin.y, constraints.worldMax.y));
	}
}
