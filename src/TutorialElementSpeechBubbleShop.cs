/*
 * A tutorial step that shows a speech bubble on the shop chest, with the shop visible. Confirm and
 * cancel both unblock the chest's input, set the tutorial active and show the next element. The
 * chest is looked up again at that point.
 */
using UnityEngine;

public class TutorialElementSpeechBubbleShop : TutorialElement
{
	private Tutorial mTutorial;

	private string mDescription = string.Empty;

	public TutorialElementSpeechBubbleShop(Tutorial tutorial, string description)
	{
		mTutorial = tutorial;
		mDescription = description;
	}

	public override void Show()
	{
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		GlobalGameObjects.TutorialDisplay.ShowSpeechBubbleShop(chest, mDescription, OnConfirm, OnConfirm);
	}

	public override void Hide()
	{
		UseCallback();
	}

	private void OnConfirm()
	{
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		chest.GetComponent<ModularInputHandler>().BlockInput(false);
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
	}

	public void SetDescription(string description)
	{
		mDescription = description;
	}
}
