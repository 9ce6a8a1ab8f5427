using UnityEngine;

/// <summary>
/// The sheep's wool grows by one size; it spends the wool it has gathered.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowWool")]
public class StateGrowWool : StatePlayClip
{
	/// <summary>
	/// Wool the sheep gathers for one size more (PlanController starts this state from 15 on).
	/// </summary>
	private const float kWoolPerSize = 15f;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullBahShort);
	}

	protected override void OnClipFinished()
	{
		WoolSizeController woolSize = GetComponent<WoolSizeController>();
		woolSize.Grow();
		mFlockSheep.wool = Mathf.Max(0f, mFlockSheep.wool - kWoolPerSize);
		TutorialSystem.GetInstance().EnqueueTutorial<TutorialWool>();
	}
}
