/*
 * A tutorial step that points an arrow highlight at an object and, when tap-to-proceed is on,
 * advances the tutorial once that object is tapped. Show resolves the target, registers for taps,
 * raises input priority and sets the tutorial state. Hide reverses those steps, runs the finish
 * callback and fades out the highlight, which it finds by the index Show stored.
 */
using UnityEngine;

public class TutorialElementArrow : TutorialElement, IActivatableOnTap
{
	public enum Direction
	{
		kDown,
		kUp,
		kDownLeft,
		kDownRight,
		kRight,
		kUpRight,
		kUpLeft
	}

	private Tutorial mTutorial;

	private GameObject mTarget;

	private Direction mDirection;

	private bool mHideIfOutOfScreen;

	private float mHeight;

	private string mDescription = string.Empty;

	private bool mTapToProceed = true;

	/// <summary>
	/// A value of -1 means no highlight was shown, for example when Show found no target; Hide then
	/// skips HideHighlight.
	/// </summary>
	private int mDisplayHighlightIndex = -1;

	private bool mClaimTap = true;

	public TutorialElementArrow(Tutorial tutorial, string description = "", Direction direction = Direction.kDown, GameObject target = null, bool tapToProceed = true, float height = 0.35f, bool claimTap = true, bool hideIfOutOfScreen = false, Vector3 offset = default(Vector3))
	{
		mTutorial = tutorial;
		mDescription = description;
		mTarget = target;
		mTapToProceed = tapToProceed;
		mDirection = direction;
		mHeight = height;
		mClaimTap = claimTap;
		mHideIfOutOfScreen = hideIfOutOfScreen;
		mOffset = offset;
	}

	public override void Show()
	{
		// A target passed to the constructor takes precedence. Otherwise the tutorial's current
		// target is used and cached.
		if (mTarget == null)
		{
			mTarget = mTutorial.GetTarget();
			if (mTarget == null)
			{
				// When there is no target at all, the tutorial is told, and Show returns before
				// any highlight is shown or state is changed.
				mTutorial.OnTargetRemoved(null);
				return;
			}
		}
		ActivateOnTap activateOnTap = mTarget.GetComponent<ActivateOnTap>();
		if (mTapToProceed && activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
		GameObject displayOnTarget = mTarget;
		// For sheep, the arrow goes on the head only when exactly one SheepPartHead exists
		// (inactive children included), and a sleeping sheep is woken.
		if (mTarget.CompareTag("Sheep"))
		{
			SheepChallengeHandler challengeHandler = mTarget.GetComponent<SheepChallengeHandler>();
			challengeHandler.hasTutorial = true;
			SheepPartHead[] heads = mTarget.GetComponentsInChildren<SheepPartHead>(true);
			if (heads != null && heads.Length == 1)
			{
				displayOnTarget = heads[0].gameObject;
			}
			StateSleeping sleepingState = mTarget.GetComponent<StateSleeping>();
			if (sleepingState != null)
			{
				sleepingState.WakeUpWhenReady(null);
			}
		}
		mDisplayHighlightIndex = GlobalGameObjects.TutorialDisplay.ShowHighlight(displayOnTarget, mDescription, mDirection, mHeight, mHideIfOutOfScreen, mOffset);
		InputHandler inputHandler = mTarget.GetComponent<InputHandler>();
		// Hide lowers this to 100 for other targets but leaves sheep at 1000.
		inputHandler.SetPriority(1000f);
		if (mTapToProceed)
		{
			mTutorial.SetState(Tutorial.TutorialState.kStateHighlight);
		}
		else
		{
			mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		}
	}

	public override void Hide()
	{
		if (mTarget != null)
		{
			if (mTarget.CompareTag("Sheep"))
			{
				SheepChallengeHandler challengeHandler = mTarget.GetComponent<SheepChallengeHandler>();
				challengeHandler.hasTutorial = false;
				mTarget.GetComponent<InputHandler>().SetPriority(1000f);
			}
			else
			{
				mTarget.GetComponent<InputHandler>().SetPriority(100f);
			}
			ActivateOnTap activateOnTap = mTarget.GetComponent<ActivateOnTap>();
			if (mTapToProceed && activateOnTap != null)
			{
				activateOnTap.UnregisterActivatable(this);
			}
		}
		// The finish callback runs before the fade starts, and it runs even if Show returned early
		// without a target.
		UseCallback();
		if (mDisplayHighlightIndex >= 0)
		{
			GlobalGameObjects.TutorialDisplay.HideHighlight(mDisplayHighlightIndex);
		}
	}

	private void OnTapped(Vector3 screenPosition)
	{
		mTutorial.ShowNextElement();
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	/// <summary>
	/// A cleanup-only call does not advance the tutorial. The return value, set by claimTap, tells
	/// the caller whether the tap is consumed.
	/// </summary>
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!justCleanUp)
		{
			OnTapped(screenPosition);
		}
		return mClaimTap;
	}

	public int GetPriority()
	{
		return 500;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}
}
