/*
 * A tutorial step that shows a speech bubble on the adventure book, with shop and book kept
 * visible. Confirm and cancel both unblock the book's input, set the tutorial active and show the
 * next element. The book is looked up again at that point.
 */
using UnityEngine;

public class TutorialElementSpeechBubbleBook : TutorialElement
{
	private Tutorial mTutorial;

	private string mDescription = string.Empty;

	public TutorialElementSpeechBubbleBook(Tutorial tutorial, string description)
	{
		mTutorial = tutorial;
		mDescription = description;
	}

	public override void Show()
	{
		GameObject book = GlobalGameObjects.AdventureDisplay.GetBook();
		GlobalGameObjects.TutorialDisplay.ShowSpeechBubbleBook(book, mDescription, OnConfirm, OnConfirm);
	}

	public override void Hide()
	{
		UseCallback();
	}

	private void OnConfirm()
	{
		GameObject book = GlobalGameObjects.AdventureDisplay.GetBook();
		book.GetComponent<ModularInputHandler>().BlockInput(false);
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
	}

	public void SetDescription(string description)
	{
		mDescription = description;
	}
}
