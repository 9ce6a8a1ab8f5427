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
		// Assumes the tutorial has a target; a null target throws here.
		GameObject gameObject = mTutorial.GetTarget();
		bool faceLeft = true;
		SpeechBubbleAnchor component = gameObject.GetComponent<SpeechBubbleAnchor>();
		if (component != null && component.anchor != null)
		{
			gameObject = component.anchor;
		}
		if (gameObject.CompareTag("Sheep"))
		{
			// A positive x scale means the sheep faces left, so the bubble matches its facing.
			faceLeft = gameObject.transform.localScale.x > 0f;
			SheepStateMachine component2 = gameObject.GetComponent<SheepStateMachine>();
			if (component2 != null)
			{
				// A fresh talk state is added and forced on each show.
				StateTutorialTalk stateTutorialTalk = gameObject.AddComponent<StateTutorialTalk>();
				stateTutorialTalk.useSmileAnimation = mUseSmileAnimation;
				component2.ForceState(stateTutorialTalk);
			}
			SheepPartHead[] componentsInChildren = gameObject.GetComponentsInChildren<SheepPartHead>(true);
			if (componentsInChildren != null && componentsInChildren.Length == 1)
			{
				gameObject = componentsInChildren[0].gameObject;
			}
		}
		GlobalGameObjects.TutorialDisplay.ShowSpeechBubble(gameObject, mDescription, faceLeft, OnConfirm, OnConfirm);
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
			// The sheep stays in its talk pose across consecutive speech bubbles and only returns
			// to idle when the next step is something else.
			if (nextElement == null || nextElement.GetType() != typeof(TutorialElementSpeechBubble))
			{
				SheepStateMachine component = target.GetComponent<SheepStateMachine>();
				if (component != null)
				{
					StateIdle newState = target.AddComponent<StateIdle>();
					component.ForceState(newState);
				}
			}
		}
		// Runs for any target, so a missing target or a missing ModularInputHandler throws here.
		target.GetComponent<ModularInputHandler>().BlockInput(false);
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
	}

	public void SetDescription(string description)
	{
		mDescription = description;
	}
}
