using UnityEngine;

/// <summary>
/// The sheep turns its head to the player and bleats.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateLookIntoCamera")]
public class StateLookIntoCamera : StatePlayClip
{
	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Random.value < 0.5f ? Animations.FullBahShort : Animations.FullBahLong);
	}

	protected override void OnClipFinished()
	{
		mFlockSheep.playValue.value += 5f;
	}
}
