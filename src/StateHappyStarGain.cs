using UnityEngine;

/// <summary>
/// A happy sheep gives a happy star: it jumps for joy and a star appears above it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateHappyStarGain")]
public class StateHappyStarGain : StatePlayClip
{
	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullHappyStarGain);
	}

	protected override void OnClipFinished()
	{
		// The star that rises from the sheep (HappyStarInputHandler); tapped, it hands over to the plain collectable star.
		ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStarFlying, 0, false, true, transform.position + Vector3.up * 1.5f);
		// Giving the star spends some of the joy.
		mFlockSheep.mood = Mathf.Max(0f, mFlockSheep.mood - FlockSheep.kHappyStarMood);
	}
}
