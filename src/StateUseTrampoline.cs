/*
 * Runs a sheep bouncing on a trampoline. BeginState links the sheep to the TrampolineController
 * and lifts it to at least 0.3 above the trampoline. It also starts a coroutine that swaps the
 * sheep's body for a pooled trampoline sheep and sets up the first jump. Each Update places the
 * sheep on a sine arc. Early in each jump, Update applies the tap modifier to mBlend once, and
 * SetValues turns that blend into a jump duration and height. At each landing a new jump starts.
 * Once the total time passes mStateDuration, a final jump drifts sideways down to the ground and
 * then ends the state as a success.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseTrampoline")]
public class StateUseTrampoline : StateUseToy
{
	public const float MAX_STATE_DURATION = 20.0f; //this can't be changed in inspector, the const is used as upper limit
	/// <summary>
	/// This constant has two uses: it is a 0.3-unit lift above the trampoline, and it is a
	/// 0.3-second window on the jump timer for taps and for the once-per-jump blend update.
	/// </summary>
	private const float MAX_HEIGHT_FOR_SUCCESSFUL_TAP = 0.3f;
	
	private float mTimer = 0;
	
	private TrampolineController mTrampoline;

	/// <summary>
	/// This amount is added to mBlend at the next UpdateModifier. SetModifier takes it from the
	/// trampoline's bonus and loss settings.
	/// </summary>
	private float mModifier;
	Vector3 mDefaultPosition = Constant.Vector3.zero; //position of platform
	bool mFalling;
	float mDuration;
	float mJumpTimer;
	float mHeight;
	/// <summary>
	/// Shifts the sine arc by this fraction of pi at both ends, so the clamped height stays at zero
	/// briefly. With 0.025 the sine crosses zero at progress 0.025/1.05, about 0.024, so the sheep
	/// sits on the surface for roughly 2.4% of the jump at each end.
	/// </summary>
	float mPercentageOnSurface;
	/// <summary>
	/// Set when the final jump begins. From then on the jump timer is no longer fitted to the
	/// height, and EndState reports success.
	/// </summary>
	bool mFinishState = false;
	/// <summary>
	/// The landing height for the final jump, measured relative to mDefaultPosition.y.
	/// </summary>
	float mGroundHeight;
	/// <summary>
	/// The total bounce time before the final jump. It starts at 10, taps add to it, and it is
	/// capped at MAX_STATE_DURATION.
	/// </summary>
	float mStateDuration;
	/// <summary>
	/// The trick level from 0 to 1, which SetValues maps to jump duration and height.
	/// </summary>
	float mBlend;


	Vector3 mStartPosition;
	int mJumpCounter;
	/// <summary>
	/// Limits UpdateModifier to once per jump. It is cleared when the next jump starts.
	/// </summary>
	bool mUpdatedValues;

	/// <summary>
	/// Remembers the last tap kind, so a timed tap that follows a bad tap only cancels the loss.
	/// </summary>
	TapState mTapState = TapState.kDefault;
	
	GameObject mBody;
	GameObject mTrampolineSheep;
	Animator mTrampolineSheepAnimator;

	enum TapState
	{
		kTimedTap,
		kBadTap,
		kDefault
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		switch (abortType)
		{
		case AbortType.kAbortByState:
		{
			return false;
		}
		case AbortType.kAbortByInput:
		{
			return true;
		}
		case AbortType.kAbortForced:
		{
			return true;
		}
		}

		return false;
	}
	
	protected override void BeginState(ISheepState previousState)
	{
		// StartCoroutine runs the coroutine up to its first yield straight away. That sets
		// mTrampolineSheepAnimator and mBody before SetValues below calls Play on the animator.
		StartCoroutine(InitializeTrampolineSheepPrefab());

		//setup
		mTrampoline = target.GetComponent<TrampolineController>();
		mTrampoline.SetUser(this);
		
		mDefaultPosition = target.transform.position;
		mDefaultPosition.y += MAX_HEIGHT_FOR_SUCCESSFUL_TAP;
		// For example, a trampoline at y 1.0 gives a default position of 1.3, so a sheep at 1.1 is
		// moved up to 1.3.
		if(mDefaultPosition.y > transform.position.y)
		{
			transform.position = new Vector3(transform.position.x,mDefaultPosition.y,transform.position.z); //so we always jump upwards!
		}

		// The first jump slides x from this start point to the trampoline center.
		mStartPosition = transform.position;
		mJumpCounter = 0;
		
		if(mSheepAnimationController.isBaby)
			mSheepAnimationController.PlayAnimation(Animations.BabyBodyIdle);
		else
			mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);

		// SetValues also works out mJumpTimer from the current height. At the default height that
		// is still about 2.4% of the duration, so the timer is zeroed afterwards to start the
		// first jump at its beginning.
		SetValues(0);
		mJumpTimer = 0;
	
		SheepMover sheepMover = GetComponent<SheepMover>();
		sheepMover.useGravity = false;
		sheepMover.SetDirection(new Vector3(0,0.0001f,0));

		mStateDuration = 10.0f;

		GetComponent<SheepToyModule>().Activate(this);
	}

	IEnumerator InitializeTrampolineSheepPrefab()
	{
		mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);
		int variation = mSheepAnimationController.isBaby ? 1 : 0;
		// Variation 1 is the baby trampoline sheep and 0 is the adult one. It is fetched at a
		// far-off position and only moved onto the sheep after the yield.
		mTrampolineSheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepTrampoline,variation,false,true,new Vector3(100,100,100));
		mTrampolineSheep.transform.localScale = transform.localScale;
		mTrampolineSheep.transform.parent = transform;
		mTrampolineSheepAnimator = mTrampolineSheep.GetComponent<Animator>();
		mTrampolineSheepAnimator.Play("blend_trampolin");

		mBody = this.GetComponentInChildren<SheepPartBody>().gameObject;

		if(mSheepAnimationController.isBaby)
		{
			// For babies the body's parent object is the part that gets hidden and restored.
			mBody = mBody.transform.parent.gameObject;
			mTrampolineSheep.transform.localRotation = Quaternion.Euler(12,0,0);
		}
		
		// Waits one frame before copying colour, hat, eyes, the poison link and wool size to the
		// trampoline sheep, then places it and hides the real body.
		yield return null;

		if(mSheepAnimationController.isBaby)
		{
			BabyTrampolineAnimationController trampolineSheepAnimationController = mTrampolineSheep.GetComponent<BabyTrampolineAnimationController>();
			trampolineSheepAnimationController.SetSheepColor(mSheepAnimationController.GetWoolColorType(),true);
			trampolineSheepAnimationController.SetHatSprite(mSheepAnimationController.GetHatSprite(),mSheepAnimationController.GetHatType());
		}
		else
		{
			SheepTrampolineAnimationController trampolineSheepAnimationController = mTrampolineSheep.GetComponent<SheepTrampolineAnimationController>();
			trampolineSheepAnimationController.SetSheepColor(mSheepAnimationController.GetWoolColorType(),true);
			trampolineSheepAnimationController.SetHatSprite(mSheepAnimationController.GetHatSprite(),mSheepAnimationController.GetHatType());
			trampolineSheepAnimationController.SetEyes(mFlockSheep.gender);
		}
		
		mTrampolineSheep.GetComponent<PoisonHandler>().SetFlockSheep(mFlockSheep);
		
		//set wool size
		WoolSizeController woolController = GetComponent<WoolSizeController>();
		WoolSizeController trampolineSheepWoolController = mTrampolineSheep.GetComponent<WoolSizeController>();
		trampolineSheepWoolController.SetWoolSize(woolController.GetWoolSize(),false);

		mTrampolineSheep.transform.position = transform.position;

		mBody.SetActive(false);
	}
	
	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		//cleanup
		GetComponent<SheepMover>().useGravity = true;
		mTrampoline.SetHeight(100.0f);
		mTrampoline.SetUser(null);
		mSheepAnimationController.SetFloat(BaseAnimationController.animatorParameterHashToyBlending,0);
		mTrampolineSheepAnimator.SetFloat(BaseAnimationController.animatorParameterHashToyBlending,0);

		if(mFinishState)
		{
			mTrampoline.StateEnded(true);

			if(OnStateSucceded!=null)
				OnStateSucceded.Invoke();
		}
		else
		{
			mTrampoline.StateEnded(false);

			if(OnStateFailed!=null)
				OnStateFailed.Invoke();
		}

		SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
		if(needHandler != null)
			needHandler.OnNeedSolved(SheepNeedSolution.Solution.kTrampoline);

		GetComponent<SheepToyModule>().Deactivate();

		// This runs last. It returns the trampoline sheep to the pool and shows the real body
		// again.
		RemoveTrampolineSheepPrefab();
	}

	void RemoveTrampolineSheepPrefab()
	{
		// The null check keeps a second removal from pooling the object twice. The body is shown
		// again either way.
		if(mTrampolineSheep != null)
		{
			mTrampolineSheep.GetComponent<PoisonHandler>().SetFlockSheep(null);
			int variation = mSheepAnimationController.isBaby ? 1 : 0;
			ObjectPool.GetInstance().PoolObject(mTrampolineSheep,ObjectPool.ObjectType.kSheepTrampoline,variation);
			mTrampolineSheep = null;
		}
		mBody.SetActive(true);
	}

	void Update()
	{
		mTimer+=Time.deltaTime;

		float jumpTimerLastTime = mJumpTimer;
		mJumpTimer+=Time.deltaTime;

		// Fires only on the frame where the jump timer passes 0.3 seconds, at most once per jump,
		// and never during the final jump.
		if(jumpTimerLastTime < MAX_HEIGHT_FOR_SUCCESSFUL_TAP && mJumpTimer > MAX_HEIGHT_FOR_SUCCESSFUL_TAP)
		{
			if(!mUpdatedValues)
			{
				if(!mFinishState)
					UpdateModifier();
			}
		}
		

		Vector3 pos = mDefaultPosition;
		
		// Goes from 0 to 1 over mDuration. It can pass 1 on the landing frame.
		float progress = mJumpTimer / mDuration;
				
		//x axis
		if(mJumpCounter==0)
		{
			pos.x = Mathf.Lerp(mStartPosition.x,pos.x,progress);
		}
		else if(mFinishState)
		{
			// Mathf.Lerp clamps its factor, so there is no sideways drift for the first 10% of the
			// jump. At landing the drift reaches -2.7 units times the sign of the x scale, while y
			// slides down to the ground offset.
			pos.x = pos.x + Mathf.Lerp(0,-3.0f,progress-0.1f) * Mathf.Sign(transform.localScale.x);
			pos.y +=  Mathf.Lerp(0,mGroundHeight,progress);
		}
		
		//y = sin
		float height =  Mathf.Clamp01(Mathf.Sin(-Mathf.PI*mPercentageOnSurface + progress * Mathf.PI*(1.0f+mPercentageOnSurface*2.0f))) * mHeight;
		transform.position = pos + new Vector3(0,height,0);
		
		// The trampoline surface follows the body's height while the sheep is over its center,
		// except in the second half of the final jump.
		if(!mFinishState || (mFinishState && progress < 0.5f))
		{
			if(IsCloseToCenter())
			{
				mTrampoline.SetHeight(mBody.transform.position.y);
			}
		}

		// Landing: the sheep either finishes the final jump or starts the next one.
		if(mFalling && progress >= 1.0f)
		{
			mFalling = false;
			
			if(mFinishState)
			{
				mSheepStateMachine.EndState();
			}
			else
			{
				if(mTimer > mStateDuration) // end state!
				{
					mFinishState = true;
					SetModifier(TapState.kDefault); //(reset modifier)
					
					Vector3 raydir = Constant.Vector3.zero;

					// The ground point is taken 2.5 units to the side the final jump drifts
					// toward: left for a positive x scale, matching the sign used above.
					if(transform.localScale.x > 0.0f)
						raydir = transform.position + Constant.Vector3.left* 2.5f;
					else
						raydir = transform.position + Constant.Vector3.right* 2.5f;
					
					float groundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(raydir);
					RaycastHit hit;
					// Casts down from 5 above the world ground over 5 units on the
					// CollisionObject3D layer, so the sheep lands on top of an object when one is
					// there.
					if(Physics.Raycast(new Vector3(raydir.x,groundHeight+5,raydir.z),Constant.Vector3.down,out hit,5.0f,LayerMask.GetMask("CollisionObject3D")))
					{
						groundHeight = hit.point.y;
					}
					
					//offset
					mGroundHeight = groundHeight - mDefaultPosition.y;
				}
				
				//next jump
				mJumpCounter++;
				mJumpTimer = 0;
				// Allows the next jump's single UpdateModifier.
				mUpdatedValues = false;
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.woolyjumper",1);

				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlayTrampoline>(1,true,ItemEnum.PlaceHolder, this.transform.position+ Checkmark.OFFSET_SHEEP);
			}
		}
		else if(!mFalling && progress >= 0.5f)
		{
			mFalling = true;
		}
	}
	
	bool IsCloseToCenter()
	{
		Vector2 pos = new Vector2(transform.position.x,transform.position.z);
		Vector2 pos2 = new Vector2(mDefaultPosition.x,mDefaultPosition.z);
		
		// Compares squared distances in the xz plane, so the radius of 0.25 becomes 0.0625.
		return (pos - pos2).sqrMagnitude < (0.25f*0.25f);
	}
	
	void UpdateModifier()
	{
		mUpdatedValues = true;
		if(mJumpCounter>0)
		{
			// The first jump has no earlier jump to end, so the trampoline isn't told.
			mTrampoline.JumpEnded();
		}
		
		// For example, a blend of 0.9 with a modifier of 0.2 becomes 1, which also triggers the
		// somersault challenge below.
		mBlend = Mathf.Clamp01(mBlend + mModifier);
		mSheepAnimationController.SetFloat(BaseAnimationController.animatorParameterHashToyBlending,mBlend);
		mTrampolineSheepAnimator.SetFloat(BaseAnimationController.animatorParameterHashToyBlending,mBlend);
		
		// After it is applied, the modifier falls back to the default loss, and the tap state
		// resets, until the next tap.
		mModifier = mTrampoline.defaultLoss;
		SetModifier(TapState.kDefault);
		SetValues(mBlend);
		if(mBlend == 1)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSomersault>(1,true,ItemEnum.PlaceHolder, this.transform.position + Checkmark.OFFSET_SHEEP);
		}
	}
	
	void SetValues(float val)
	{
		float time1 = 0,time2 = 0;
		float height1 = 0,height2 = 0;
		
		if(mSheepAnimationController.isBaby)
		{
			mPercentageOnSurface = 0.025f;
			time1 = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullTrampoline_01);
			time2 = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullTrampoline_02);
		
			height1 = 0.75f;
			height2 = 3.0f;
		}
		else
		{
			mPercentageOnSurface = 0.025f;
			// The adult blend is split into two halves. Up to 0.5 it moves between animations 01
			// and 02 with heights 1 to 2.5. Above that it moves between 02 and 03 with heights 2.5
			// to 3.5. A blend of 0.75 becomes 0.5 within the upper half, giving height 3.0. Babies
			// use one range from 0.75 to 3.0.
			if(val <= 0.5f)
			{
				time1 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_01);
				time2 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_02);
				
				height1 = 1.0f;
				height2 = 2.5f;
				
				val = val*2.0f;
			}
			else
			{
				time1 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_02);
				time2 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_03);
				
				height1 = 2.5f;
				height2 = 3.5f;
				
				val = (val-0.5f)*2.0f;
			}
		}

		mDuration = Mathf.Lerp(time1,time2,val);
		mHeight = Mathf.Lerp(height1,height2,val);
		
		//recalculate time so it matches height not everything is wrong
		if(!mFinishState)
		{
			// Inverts the arc formula: asin of the current height fraction gives the progress on
			// the rising half where the new arc matches the sheep's height. Changing the duration
			// and height mid-jump therefore doesn't make the sheep jump. The trampoline sheep's
			// animation is moved to the same normalized time.
			float dtimer = (Mathf.Asin(Mathf.Clamp((transform.position.y - mDefaultPosition.y)/mHeight, -1.0f, 1.0f)) + Mathf.PI*mPercentageOnSurface) / (Mathf.PI*(1.0f+mPercentageOnSurface*2.0f));
			mJumpTimer = mDuration * dtimer;
			mTrampolineSheepAnimator.Play("blend_trampolin",0,dtimer);
		}
	}
	
	
	public bool OnTrampolineTapped()
	{
		bool retval = false;
		
		// A tap counts as timed in two cases. One is while falling over the center within the last
		// 0.3 seconds before landing. The other is while rising within the first 0.3 seconds of
		// the jump.
		if((IsCloseToCenter() && mFalling && (mDuration - mJumpTimer) < MAX_HEIGHT_FOR_SUCCESSFUL_TAP) || (!mFalling && mJumpTimer < MAX_HEIGHT_FOR_SUCCESSFUL_TAP))
		{
			retval = true;
			SetModifier(TapState.kTimedTap);
			// A timed tap adds 0.5 seconds and a bad tap adds 0.2 seconds. Both are capped, so
			// 19.8 plus 0.5 gives 20.
			mStateDuration+=0.5f;
			TutorialSystem.GetInstance().FinishTutorial<TutorialTrampoline>(0,true,transform.position + Checkmark.OFFSET_SHEEP);
			GameObject gameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedback,0,false,true,mTrampoline.transform.position + Constant.Vector3.up*0.35f);
			gameObject.GetComponent<ParticleSystem>().Emit(25);
		}
		else
		{
			SetModifier(TapState.kBadTap);
			mStateDuration+=0.2f;
			GameObject gameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedbackNegative,0,false,true,mTrampoline.transform.position + Constant.Vector3.up*0.35f);
			gameObject.GetComponent<ParticleSystem>().Emit(25);
		}

		mStateDuration = Mathf.Min(mStateDuration, MAX_STATE_DURATION);
		return retval;
	}

	void SetModifier(TapState tapState)
	{
		switch(tapState)
		{
		case TapState.kTimedTap:
			// A timed tap after a default state gives the bonus, and after a bad tap it only
			// cancels the loss. Repeating a timed tap leaves the modifier as it was.
			if(mTapState == TapState.kDefault)
				mModifier = mTrampoline.bonusOnTimedTap;
			else if(mTapState == TapState.kBadTap)
				mModifier = 0;

			break;
		case TapState.kBadTap:
			mModifier = mTrampoline.lossOnBadTap;
			break;
		case TapState.kDefault:
			mModifier = mTrampoline.defaultLoss;
			break;
		}
		
		mTapState = tapState;
	}
	
	public float GetCurrentDuration()
	{
		return mTimer;
	}
	
	public override void Tapped (UnityEngine.Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// The tap is always passed on as a touch, whatever input method came in.
		mTrampoline.OnTapSuccess(screenPos,false,ActivateOnTap.ActivatedByInputMethod.kTouch);
	}
}
