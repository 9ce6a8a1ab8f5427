using UnityEngine;

/// <summary>
/// Plays one clip to its end (e.g. while the sheep uses an item) and then succeeds.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWaitForEndOfAnimation")]
public class StateWaitForEndOfAnimation : StatePlayClip
{
	public AnimationData animationToEnd;

	/// <summary>
	/// The item whose use this animation shows.
	/// </summary>
	public ItemEnum sourceItem = ItemEnum.PlaceHolder;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(animationToEnd);
	}

	protected override void OnClipFinished()
	{
		// The clip itself is all that this state shows.
	}
}
