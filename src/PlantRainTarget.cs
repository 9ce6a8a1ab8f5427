/*
 * Turns stored rain into faster growth and faster resource readiness, scaled by how full the rain
 * store is, and drains the store each frame. Drenching a plant that grows into a consumable flower
 * reports one step of progress to the flower-watering challenge.
 */
using UnityEngine;

public class PlantRainTarget : RainTarget {
	public GrowingObject growingObject;
	public ResourceSpawner resourceSpawner;

	void Start () {
		if(growingObject == null)
			growingObject = GetComponent<GrowingObject>();

		if(resourceSpawner == null)
			resourceSpawner = GetComponent<ResourceSpawner>();

		// Set in Start, so these replace any values serialized on the component.
		rainLostPerSecond = 0.5f;
		maxRainAmount = 3f;
	}
	
	void Update () {
		if(maxRainAmount > 0f && rainAmount > 0f) {
			// calc runs from 0 to 2 as the store fills. With the max of 3 and 1.5 stored, calc is
			// 1, so Progress gains deltaTime/Duration this frame.
			float calc = 2f * rainAmount / maxRainAmount;

			if(growingObject != null) {
				if(growingObject.Progress < 1f && growingObject.Duration > 0f)
					growingObject.Progress += (Time.deltaTime * calc) / growingObject.Duration;
			}

			if(resourceSpawner != null) {
				// Readiness time is only reduced while still positive, though one frame may take
				// it below zero.
				if(resourceSpawner.timeUntilAvailable > 0f)
					resourceSpawner.timeUntilAvailable -= Time.deltaTime * calc;
			}

			ReduceRainAmount(Time.deltaTime);
		}
	}

	public override void OnMaxRainAmountReached()
    {
    }

    public override void OnDrench()
    {
		if(growingObject != null && growingObject.grownPoolType == ObjectPool.ObjectType.kConsumableFlower) {
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeWaterFlowers>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
		}
    }
}
