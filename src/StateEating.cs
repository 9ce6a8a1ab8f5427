using UnityEngine;

/// <summary>
/// The sheep eats its target: while the eating clip runs it takes from the consumable, whose
/// factors feed its needs. Emptying the food or finishing the clip succeeds.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateEating")]
public class StateEating : StateConsume
{
	protected override AnimationData GetConsumeAnimation()
	{
		return Animations.FullEating;
	}

	protected override void OnConsumed()
	{
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepEat>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	}
}
