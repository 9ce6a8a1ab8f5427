using UnityEngine;

/// <summary>
/// The sheep is shorn: its wool becomes wool resources, one per size, and it stands naked.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateShearWool")]
public class StateShearWool : ISheepState
{
	private float mTimer;
	private bool mFinished;

	private int mShornSize;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullBahLong);
		WoolSizeController woolSize = GetComponent<WoolSizeController>();
		mShornSize = (int)woolSize.GetWoolSize();
		woolSize.SetWoolSize(WoolSizeController.WoolSize.kSizeNaked, false);
		for (int i = 0; i < mShornSize; i++)
		{
			Vector3 position = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0.5f, Random.Range(-0.2f, 0.2f));
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool, 0, false, true, position);
		}
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWool>(mShornSize, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	/// <summary>
	/// Plays the clip and ends the state 0.1 s before the clip ends.
	/// </summary>
	private void Play(AnimationData anim)
	{
		mSheepAnimationController.ForcePlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}

	private void Update()
	{
		if (HasEnded())
			return;

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mFinished = true;
			mSheepStateMachine.EndState();
		}
	}
}
