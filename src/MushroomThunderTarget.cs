/*
 * Removes the mushroom through the consumable base first, then completes the mushroom tutorial and
 * reports challenge progress at the plant checkmark offset.
 */
using UnityEngine;

public class MushroomThunderTarget : ConsumableThunderTarget, Highlightable
{
	
	protected override void HitByThunder (int identifier)
	{
		base.HitByThunder(identifier);

		TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
		tutorialSystem.FinishTutorial<TutorialMushroom>(0, false, transform.position + Checkmark.OFFSET_PLANT);

        ChallengeController challengeController = GlobalGameObjects.ChallengeController;
        challengeController.OnChallengeProgress<ChallengeDestroyMushrooms>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_PLANT);
	}
	
	public int GetHighlightMask() {
		return HighlightProperties.HIGHLIGHT_MUSHROOM;
	}
}
