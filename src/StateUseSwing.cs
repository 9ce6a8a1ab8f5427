/*
 * Keeps a sheep on a swing for a limited time. BeginState links the sheep to the target's
 * SwingController and plays the baby or adult swing animation. It caches the body and both ears,
 * turns off gravity and the shadow, and activates the toy module. LateUpdate counts time, forces
 * StateFalling with the swing's force once the timer passes mDuration, and otherwise swings the
 * ears against the direction of travel. Swing taps reach OnTapped, which lengthens mDuration.
 * EndState restores the pose and tells the swing and listeners whether the time ran out or the
 * sheep left early.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseSwing")]
public class StateUseSwing : StateUseToy
{
	public const float MAX_STATE_DURATION = 30.0f; //this can't be changed in inspector, the const is used as upper limit

	private const float DEFAULT_STATE_DURATION = 20.0f;
	private const float BLEND_DURATION = 0.66f;
	
	private SwingController mSwing;
	private Vector3 mLastPosition = Constant.Vector3.zero;
	private Transform mBody;
	private float mTimer;
	private float mDuration;
	private float mEarRotation;
	private GameObject mSheepPartEarLeft;
	private GameObject mSheepPartEarRight;
	
	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortByInput)
			return true;
		
		return false;
	}

	protected override void BeginState(ISheepState previousState)
	{
		//setup
		mSwing = target.GetComponent<SwingController>();
		mSwing.SetUser(this);

		if(mSheepAnimationController.isBaby)
			mSheepAnimationController.ForcePlayAnimation(Animations.BabyFullSwing);
		else
			mSheepAnimationController.ForcePlayAnimation(Animations.FullSwingBlend);
		
		mLastPosition = transform.position;

		//Save stuff
		if(mSheepAnimationController.isBaby)
			mBody = transform.Find("sheep_transform");
		else
			mBody = GetComponentInChildren<SheepPartBody>().transform;

		mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
		mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();
		mEarRotation = mSheepPartEarLeft.transform.rotation.eulerAngles.z;

		GetComponent<SheepMover>().useGravity = false;
		GetComponent<ShadowMeshGenerator>().SetEnabled(false);

		//reset variables
		mTimer = 0.0f;
		mDuration = DEFAULT_STATE_DURATION;
		GetComponent<SheepToyModule>().Activate(this);
	}
	
	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);
		
		//Cleanup
		GetComponent<SheepMover>().useGravity = true;
		GetComponent<ShadowMeshGenerator>().SetEnabled(true);
		mSwing.SetUser(null);
		// Puts the body back to a 12-degree x tilt and clears the root rotation, then moves the
		// sheep 0.5 units back along its local z.
		mBody.localRotation = Quaternion.Euler(12,0,0);
		transform.localRotation = Constant.Quaternion.identity;
		transform.Translate(0,0,-0.5f);
		
		// The timer only passes mDuration in LateUpdate, which then forces the fall. Any earlier
		// exit, such as an input abort, leaves the timer at or below the duration and counts as
		// being tossed off.
		if(mTimer > mDuration) //Succeded
		{
			mSwing.StateEnded(true);

			if(OnStateSucceded!=null)
				OnStateSucceded.Invoke();
		}
		else //Got tossed off
		{
			mSwing.StateEnded(false);

			if(OnStateFailed!=null)
				OnStateFailed.Invoke();
		}

		SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
		if(needHandler != null)
			needHandler.OnNeedSolved(SheepNeedSolution.Solution.kSwing);

		GetComponent<SheepToyModule>().Deactivate();

	}
	
	void LateUpdate()
	{
		// remove unwanted body rotation
		mBody.localRotation = Constant.Quaternion.identity;

		//Time out, let go off swing
		mTimer += Time.deltaTime;
		if(mTimer > mDuration)
		{
			StateFalling nextState = gameObject.AddComponent<StateFalling>();
			nextState.force = mSwing.GetForce();
			mSheepStateMachine.ForceState(nextState);
			return;
		}

		//Ears
		Vector3 dir = mLastPosition - transform.position;
		// A positive x scale means the sheep faces the other way, so its visual right is
		// -transform.right.
		Vector3 right = transform.localScale.x > 0.0f ? -transform.right : transform.right;
		// dir points from the current position back to the last one. The ears move 270 degrees per
		// second toward -90 or +90 depending on that direction. At 60 frames per second that is
		// 4.5 degrees per frame, so they go from 0 to a limit in a third of a second.
		if(Vector3.Dot(dir.normalized, right) > 0)
			mEarRotation = Mathf.Max(-90.0f, mEarRotation - 270 * Time.deltaTime);
		else
			mEarRotation = Mathf.Min(90.0f, mEarRotation + 270 * Time.deltaTime);
	
		mSheepPartEarLeft.transform.localRotation = Quaternion.Euler(0,0,mEarRotation);
		mSheepPartEarRight.transform.localRotation = Quaternion.Euler(0,0,mEarRotation);
		
		// store last position for next update
		mLastPosition = transform.position;

	}
	
	//public
	public void SetAnimationBlending(float progress)
	{
		// For sheep with a positive x scale the blend is inverted, so a progress of 0.3 is sent as
		// 0.7.
		mSheepAnimationController.SetFloat(BaseAnimationController.animatorParameterHashToyBlending, transform.localScale.x > 0.0f ? (1-progress) : progress);
	}
	
	public void OnTapped(bool success)
	{
		if(success)
		{
			// Each successful tap adds 2 seconds. Starting from 20, five taps reach the 30-second
			// cap, and later taps leave it at 30.
			mDuration = Mathf.Min(mDuration + 2,  MAX_STATE_DURATION);
		}
	}
	
	public float GetCurrentDuration()
	{
		return mTimer;
	}
	
	public override void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// A tap on the sheep itself is passed to the swing as a successful tap.
		mSwing.OnTapped(true);
	}
}
