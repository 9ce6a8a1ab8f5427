using UnityEngine;

/// <summary>
/// The sheep flirts with its partner (the ram talks, the ewe answers).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlirting")]
public class StateFlirting : StatePlayClip
{
	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(mFlockSheep.gender == FlockSheep.SheepGender.Male ? Animations.HeadLoveTalkMale : Animations.FullBahShort);
	}

	protected override void OnClipFinished()
	{
		mFlockSheep.mood = Mathf.Min(mFlockSheep.mood + 10f, FlockSheep.MOOD_MAX);
	}
}
