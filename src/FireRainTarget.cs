/*
 * Puts out the fire on this object or a parent when rain drenches it, with a capacity of 100 and a
 * loss of 4 per second.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FireRainTarget : RainTarget 
{
	FireController	mFireController;
	
	public override void OnMaxRainAmountReached ()
	{
	}
	
	void Start()
	{
		maxRainAmount = 100.0f;
		rainLostPerSecond = 4.0f;
		mFireController = transform.GetComponentInParent<FireController>();
	}
	
	void Update()
	{
		if (rainAmount > 0.0f)
		{
			ReduceRainAmount(Time.deltaTime);
		}
	}
	
	public override void OnDrench()
	{		
		// Tutorial and challenge only count when a burning fire is put out; DeactivateFire does
		// nothing on an unlit fire.
		if (mFireController.fireIsActive == true)
		{
			TutorialSystem.GetInstance().ShowTutorial<TutorialReignite>(mFireController.gameObject);
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeExtinguishCampfire>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_PLANT);
		}
		
		mFireController.DeactivateFire();
	}
}
