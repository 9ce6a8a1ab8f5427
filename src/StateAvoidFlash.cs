using UnityEngine;

/// <summary>
/// A baby jumps aside from a lightning flash.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateAvoidFlash")]
public class StateAvoidFlash : StatePlayClip
{
	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.BabyFullDodgeLightning);
		SheepMover mover = GetComponent<SheepMover>();
		// The jump goes away from where the sheep looks.
		mover.AddVelocity(new Vector3(mover.IsFlipped() ? -1f : 1f, 3f, 0f));
	}

	protected override void OnClipFinished()
	{
		mFlockSheep.mood = Mathf.Max(FlockSheep.MOOD_MIN, mFlockSheep.mood - 10f);
	}
}
