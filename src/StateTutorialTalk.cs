/*
 * Shows the selected sheep watching or touched during the tutorial, then alternates blinking and
 * watching; Update never ends the state itself. Long press is disabled while the state runs and
 * re-enabled on end, and useSmileAnimation picks the smiling variant of each clip.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTutorialTalk")]
public class StateTutorialTalk : ISheepState
{
	private const float TOUCHED_DURATION = 0.85f;
	private const float BLINKING_DURATION = 2.0f;
	
	private float mTimer;
	private bool mBlinking;
    public bool useSmileAnimation = true;

    /// <summary>
    /// Refuses every abort type, forced aborts included.
    /// </summary>
    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        return false;
    }

    public override bool CanBeFlashed()
    {
        return false;
    }
	
	protected override void BeginState(ISheepState previousState)
    {
		// Coming from being carried starts with 2 to 5 s of watching; any other entry starts with
		// the 0.85 s touch clip.
		if (previousState != null && previousState is StateUserInputMove)
        {
            mTimer = UnityEngine.Random.Range(2.0f, 5.0f);
            mSheepAnimationController.ForcePlayAnimation(useSmileAnimation ? Animations.FullSelectedWatchingSmile : Animations.FullSelectedWatching);
        }
        else
        {
			mTimer = TOUCHED_DURATION;
			mSheepAnimationController.ForcePlayAnimation(useSmileAnimation ? Animations.FullSelectedTouchSmile : Animations.FullSelectedTouch);
		}

        GetComponent<LongPressable>().EnableLongpress(false);
	}
	
	protected override void EndState(ISheepState nextState)
    {
        GetComponent<LongPressable>().EnableLongpress(true);
		
		if (OnStateSucceded != null)
        {
			OnStateSucceded();
		}
	}
	
	private void Update()
    {
		if (HasEnded())
			return;
		
		mTimer -= Time.deltaTime;
		
		if (mTimer <= 0.0f)
        {
			// mBlinking starts false, so the first expiry, after touch or watching, plays the 2 s
			// blink, and the next returns to watching for a random 2 to 5 s.
			if (mBlinking)
            {
				mBlinking = false;
				mSheepAnimationController.PlayAnimation(useSmileAnimation ? Animations.FullSelectedWatchingSmile : Animations.FullSelectedWatching);
                mTimer = UnityEngine.Random.Range(2.0f, 5.0f);
			}
            else
            {
				mBlinking = true;
				mSheepAnimationController.PlayAnimation(useSmileAnimation ? Animations.FullSelectedBlinkingSmile : Animations.FullSelectedBlinking);
				mTimer = BLINKING_DURATION;
			}
		}
	}

    public override bool AllowThoughtBubble()
    {
        return false;
    }
}
