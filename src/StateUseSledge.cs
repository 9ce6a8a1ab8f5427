/*
 * Runs a sheep's ride on a sledge. BeginState links the sheep to the target's SledgeController,
 * turns off gravity and picks the naked or wool ride animation. It then reports sled challenge
 * progress and the solved sled need. While the ride lasts, the sledge feeds SetAnimationBlending,
 * and StopState ends the ride. On exit, moving on into StateFalling counts as success and any
 * other next state counts as failure.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseSledge")]
public class StateUseSledge : StateUseToy
{
	private SledgeController mSledge;
	private SheepMover mSheepMover;

	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortByInput)
			return true;
		
		return false;
	}
	
	protected override void BeginState(ISheepState previousState)
	{
		//setup
		mSledge = target.GetComponent<SledgeController>();
		mSledge.SetUser(this);
		mSheepMover = GetComponent<SheepMover>();
		// A negative x scale on the sledge means it is mirrored, so the sheep turns to face the
		// same way before its velocity is cleared.
		mSheepMover.TurnAround(mSledge.transform.localScale.x<0, true);
		mSheepMover.ResetVelocity();
		mSheepMover.useGravity = false;
		
		//Show right animation
		WoolSizeController woolSizeController = GetComponent<WoolSizeController>();
		if(woolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kNaked)
			mSheepAnimationController.PlayAnimation(Animations.FullSledgeNaked);
		else
			mSheepAnimationController.PlayAnimation(Animations.FullSledgeWool);

		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSled>(1,true,ItemEnum.PlaceHolder, this.transform.position + Checkmark.OFFSET_SHEEP);

		GetComponent<SheepNeedHandler>().OnNeedSolved(SheepNeedSolution.Solution.kSled);
	}
	
	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);
		
		//cleanup
		mSledge.SetUser(null);
		mSheepMover.useGravity = true;

		// StopState is the path that produces a StateFalling successor, so leaving through it
		// reports success.
		if(nextState != null && nextState is StateFalling)
		{
			if(OnStateSucceded!=null)
				OnStateSucceded.Invoke();
		}
		else
		{
			if(OnStateFailed!=null)
				OnStateFailed.Invoke();
		}
	}
	
	public void SetAnimationBlending(float progress)
	{
		mSheepAnimationController.SetFloat(BaseAnimationController.animatorParameterHashToyBlending,progress);
	}
		
	public void StopState(Vector3 force)
	{		
		// The sheep is raised by 0.25 units before the falling state takes over with the given
		// force.
		transform.position += new Vector3(0,0.25f,0);

		StateFalling nextState = gameObject.AddComponent<StateFalling>();
		nextState.force = force;

		mSheepStateMachine.ForceState(nextState);
	}
}
