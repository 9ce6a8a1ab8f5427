/*
 * A tutorial step that starts a challenge of the given type on the tutorial's target and tags it
 * with the tutorial's type. A null result from StartChallenge is logged as already started.
 * OnConfirm sets the tutorial active and shows the next element.
 */
using System;
using UnityEngine;

public class TutorialElementChallenge : TutorialElement
{
	public Tutorial tutorial;

	private Type mChallengeType;

	private Challenge mChallenge;

	public TutorialElementChallenge(Tutorial _tutorial, Type _challengeType)
	{
		tutorial = _tutorial;
		mChallengeType = _challengeType;
	}

	public override void Show()
	{
		mChallenge = GlobalGameObjects.ChallengeController.StartChallenge(mChallengeType, tutorial.GetTarget(), this);
		if (mChallenge != null)
		{
			mChallenge.tutorialType = tutorial.GetType();
		}
		else
		{
			Debug.LogWarning("Tutorial challenge already started: " + mChallengeType + " (tutorial: " + tutorial.GetType() + ")");
		}
	}

	public override void Hide()
	{
		UseCallback();
	}

	public void OnConfirm()
	{
		tutorial.SetState(Tutorial.TutorialState.kStateActive);
		tutorial.ShowNextElement();
	}
}
