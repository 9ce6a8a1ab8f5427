/*
 * A tutorial step that shows a speech bubble over the tutorial's target; both confirm and cancel
 * go to OnConfirm, which advances the tutorial. For a sheep target, it forces the sheep into a
 * talking state while the bubble is up.
 */
using UnityEngine;

public class TutorialElementSpeechBubble : TutorialElement
{
	private Tutorial mTutorial;

	private string mDescription = string.Empty;

	private bool mUseSmileAnimation = true;

	public TutorialElementSpeechBubble(Tutorial tutorial, string description, bool useSmileAnimation)
	{
		mTutorial = tutorial;
		mDescription = description;
		mUseSmileAnimation = useSmileAnimation;
	}

	public override void Show()
	{
		GameObject bubbleTarget = mTutorial.GetTarget();
		bool faceLeft = true;
		SpeechBubbleAnchor bubbleAnchor = bubbleTarget.GetComponent<SpeechBubbleAnchor>();
		if (bubbleAnchor != null && bubbleAnchor.anchor != null)
		{
			bubbleTarget = bubbleAnchor.anchor;
		}
		if (bubbleTarget.CompareTag("Sheep"))
		{
			// faceLeft follows the sign of the x scale: a scale of 1 gives true and -1 gives
			// false. Targets that are not sheep default to true.
			faceLeft = bubbleTarget.transform.localScale.x > 0f;
			SheepStateMachine stateMachine = bubbleTarget.GetComponent<SheepStateMachine>();
			if (stateMachine != null)
			{
				// A new StateTutorialTalk component is added on every Show and forced as the
				// current state.
				StateTutorialTalk stateTutorialTalk = bubbleTarget.AddComponent<StateTutorialTalk>();
				stateTutorialTalk.useSmileAnimation = mUseSmileAnimation;
				stateMachine.ForceState(stateTutorialTalk);
			}
			SheepPartHead[] heads = bubbleTarget.GetComponentsInChildren<SheepPartHead>(true);
			if (heads != null && heads.Length == 1)
			{
				bubbleTarget = heads[0].gameObject;
			}
		}
		GlobalGameObjects.TutorialDisplay.ShowSpeechBubble(bubbleTarget, mDescription, faceLeft, OnConfirm, OnConfirm);
	}

	public override void Hide()
	{
		UseCallback();
	}

	private void OnConfirm()
	{
		GameObject target = mTutorial.GetTarget();
		if (target != null && target.CompareTag("Sheep"))
		{
			TutorialElement nextElement = mTutorial.GetNextElement();
			// Idle is restored only when no further speech bubble follows, so a chain of bubbles
			// keeps the sheep talking.
			if (nextElement == null || nextElement.GetType() != typeof(TutorialElementSpeechBubble))
			{
				SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
				if (stateMachine != null)
				{
					StateIdle newState = target.AddComponent<StateIdle>();
					stateMachine.ForceState(newState);
				}
			}
		}
		// OnConfirm uses the tutorial's target, not the anchor or head that the bubble was
		// attached to.
		target.GetComponent<ModularInputHandler>().BlockInput(false);
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
	}

	public void SetDescription(string description)
	{
		mDescription = description;
	}
}
