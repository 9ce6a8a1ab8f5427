using UnityEngine;

/// <summary>
/// A baby grows up: after the grow-up clip an adult sheep takes its place.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowUpBaby")]
public class StateGrowUpBaby : StatePlayClip
{
	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.BabyFullGrowUp);
	}

	protected override void OnClipFinished()
	{
		// The adult that takes this baby's place carries on; this sheep goes back to the pool.
		mFlockSheep.GrowUp();
	}
}
