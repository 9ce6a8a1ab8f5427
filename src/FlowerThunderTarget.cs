/*
 * Once the flower tutorial is available or done, a struck flower's ResourceSpawner releases all
 * remaining charges. The flower then gets a Die component and challenge progress is reported.
 */
using UnityEngine;

public class FlowerThunderTarget : ThunderTarget, Highlightable 
{
	
	protected override void HitByThunder (int identifier)
	{
		Tutorial.TutorialState tutorialState = TutorialSystem.GetInstance().GetTutorialState<TutorialFlower>();

		if (tutorialState == Tutorial.TutorialState.kStateDone || tutorialState == Tutorial.TutorialState.kStateAvailable)
		{
			ResourceSpawner resourceSpawner = GetComponent<ResourceSpawner>();

			if (resourceSpawner != null)
			{
				// Emits the charges left, e.g. initialAmount 5 with 2 used gives 3 items; none if
				// all are used, and usedCharges is then pinned to initialAmount.
				for (int i = resourceSpawner.initialAmount - resourceSpawner.usedCharges; i > 0; --i)
				{
					resourceSpawner.EmitItem(gameObject.transform.localPosition, 5.0f);
				}
				resourceSpawner.usedCharges = resourceSpawner.initialAmount;

				gameObject.AddComponent<Die>();

				ChallengeController challengeController = GlobalGameObjects.ChallengeController;
				challengeController.OnChallengeProgress<ChallengeDestroyFlower>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_PLANT);
			}
		}
		
	}

	public int GetHighlightMask ()
	{
		return HighlightProperties.HIGHLIGHT_FLOWER;
	}
}
