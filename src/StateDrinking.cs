using UnityEngine;

/// <summary>
/// The sheep drinks from its target while the drinking clip runs, taking from the water source
/// whose factors quench its thirst.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateDrinking")]
public class StateDrinking : StateConsume
{
	protected override AnimationData GetConsumeAnimation()
	{
		return Animations.FullDrinking;
	}

	protected override void OnConsumed()
	{
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepDrink>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	}
}
