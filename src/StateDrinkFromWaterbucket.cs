using UnityEngine;

/// <summary>
/// Drinking with the head in a water bucket.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateDrinkFromWaterbucket")]
public class StateDrinkFromWaterbucket : StateDrinking
{
	protected override AnimationData GetConsumeAnimation()
	{
		return Animations.FullWaterBucket;
	}
}
