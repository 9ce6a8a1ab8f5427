using UnityEngine;

/// <summary>
/// The sheep stands and shows its mood until something else happens.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateIdle")]
public class StateIdle : ISheepState
{
	protected override void BeginState(ISheepState previousState)
	{
		SheepMover mover = GetComponent<SheepMover>();
		if (mover != null)
		{
			mover.StopMovement();
		}
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
	}

	protected override void EndState(ISheepState nextState)
	{
		// Idling cannot fail: it lasts until it is replaced.
		if (OnStateSucceded != null)
		{
			OnStateSucceded();
		}
	}

	private void Update()
	{
		if (!HasEnded())
		{
			UpdateHeadAnimation();
		}
	}
}
