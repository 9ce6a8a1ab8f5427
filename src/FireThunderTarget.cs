/*
 * Relights a campfire hit by lightning unless its decay handler reports it decayed. Start looks up
 * the controller and decay handler on this object or its parents, and a missing decay handler
 * counts as not decayed.
 */
using UnityEngine;

public class FireThunderTarget : ThunderTarget {

	FireController mFireController;
	FireDecayHandler mDecayHandler;

	public override void Start ()
	{
		base.Start();
		mFireController = transform.GetComponentInParent<FireController>();
		mDecayHandler = transform.GetComponentInParent<FireDecayHandler>();
	}

	protected override void HitByThunder (int identifier)
	{
		if (mFireController != null)
		{
			if(mDecayHandler == null || !mDecayHandler.isDecayed){
				TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
				tutorialSystem.FinishTutorial<TutorialReignite>(0,false,transform.position + Checkmark.OFFSET_PLANT);

				// Checked before ActivateFire, so only a strike that relights an extinguished fire
				// counts for the challenge.
				if (!mFireController.fireIsActive)
				{
					ChallengeController challengeController = GlobalGameObjects.ChallengeController;
					challengeController.OnChallengeProgress<ChallengeReigniteCampfire>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_PLANT);
				}
				mFireController.ActivateFire();

				FireRainTarget fireRainTarget = GetComponent<FireRainTarget>();
				if (fireRainTarget != null)
				{
					fireRainTarget.rainAmount = 0f;
				}
			}
		}
	}
}
