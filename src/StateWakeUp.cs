using UnityEngine;

/// <summary>
/// The sheep wakes up after sleeping and gets its awake look back (StateSleeping leaves the body,
/// overlays and sleeping wool for this state).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWakeUp")]
public class StateWakeUp : ISheepState
{
	/// <summary>
	/// Called with the sheep's input handler once it is awake (e.g. to use an item on it).
	/// </summary>
	public delegate void WokeUp(InputHandler sheep);

	public WokeUp OnWokeUp;

	private float mTimer;

	protected override void BeginState(ISheepState previousState)
	{
		mSheepAnimationController.PlayAnimation(Animations.FullWakeUp);
		mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullWakeUp) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		RestoreAwakeLook();

		if (OnWokeUp != null)
		{
			OnWokeUp(GetComponent<InputHandler>());
		}

		if (mTimer <= 0f)
		{
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	private void RestoreAwakeLook()
	{
		if (mSheepAnimationController.isBaby)
		{
			return;
		}

		GameObject body = GetSheepPart<SheepPartBody>();
		if (body != null)
		{
			body.transform.localPosition = new Vector3(0f, 0f, body.transform.localPosition.z);
		}

		SheepPartWoolOverlay[] overlays = GetComponentsInChildren<SheepPartWoolOverlay>(true);
		for (int i = 0; i < overlays.Length; i++)
		{
			overlays[i].gameObject.SetActive(true);
		}

		WoolSizeController wool = GetComponent<WoolSizeController>();
		if (wool != null)
		{
			wool.UpdateVisual();
		}
	}

	private void Update()
	{
		if (HasEnded())
			return;

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
		}
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
