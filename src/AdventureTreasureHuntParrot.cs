/*
 * Runs the parrot treasure hunt. The first start chooses a treasure position, which a static field
 * shares with every instance. The parrot's Dragable stops requiring a long press, and its
 * compasses point toward that spot. On solve, a parrot within 0.75 units of the spot spawns a map
 * piece. Otherwise a bubble states the rounded distance and the tutorial is requested again on the
 * same parrot.
 */
using System;
using UnityEngine;

public class AdventureTreasureHuntParrot : Adventure
{
	public AdventureTreasureHuntParrot()
	{
	}

	private void SetLongPressRequired(bool required)
	{
		Dragable dragable = this.mTarget.GetComponent<Dragable>();
		if (dragable != null)
		{
			dragable.requiresLongpress = required;
		}
	}

	private void UpdateCompass(bool enable)
	{
		// Inactive children are included, so compasses hidden by UpdateCompass(false) can be
		// switched back on.
		Compass[] compasses = this.mTarget.GetComponentsInChildren<Compass>(true);
		for (int i = 0; i < compasses.Length; i++)
		{
			compasses[i].gameObject.SetActive(enable);
			if (enable)
			{
				compasses[i].UpdateAngle(AdventureTreasureHuntParrot.treasurePosition);
			}
		}
	}

	private bool TreasureFound()
	{
		// treasurePosition.y holds world z, so the check works in the XZ plane. Example: dx 0.5
		// and dz 0.5 give 0.5, which is below 0.5625, so the treasure counts as found.
		float dx = AdventureTreasureHuntParrot.treasurePosition.x - this.mTarget.transform.localPosition.x;
		float dz = AdventureTreasureHuntParrot.treasurePosition.y - this.mTarget.transform.localPosition.z;
		float distanceSquared = dx * dx + dz * dz;
		float foundRadius = 0.75f;
		return distanceSquared < foundRadius * foundRadius;
	}

	protected override bool OnStart()
	{
		if (!base.OnStart())
		{
			return false;
		}
		this.alsoReactToTargetRemovedIfOutOfElements = true;
		// Zero means no spot has been chosen yet, so a repeat start keeps the existing one.
		// Candidates lie 1 unit inside the world bounds and are redrawn until they are at least 5
		// units (25 squared) from the parrot.
		if (AdventureTreasureHuntParrot.treasurePosition.Equals(Constant.Vector2.zero))
		{
			WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
			float minDistance = 5f;
			float minDistanceSquared = minDistance * minDistance;
			float distanceSquared = 0f;
			while (distanceSquared < minDistanceSquared)
			{
				AdventureTreasureHuntParrot.treasurePosition = new Vector2(UnityEngine.Random.Range(worldConstraints.worldMin.x + 1f, worldConstraints.worldMax.x - 1f), UnityEngine.Random.Range(worldConstraints.worldMin.y + 1f, worldConstraints.worldMax.y - 1f));
				float dx = AdventureTreasureHuntParrot.treasurePosition.x - this.mTarget.transform.localPosition.x;
				float dz = AdventureTreasureHuntParrot.treasurePosition.y - this.mTarget.transform.localPosition.z;
				distanceSquared = dx * dx + dz * dz;
			}
		}
		this.SetLongPressRequired(false);
		this.UpdateCompass(true);
		this.mState = Tutorial.TutorialState.kStateActive;
		return true;
	}

	public override bool GetShowCheckmark()
	{
		return this.TreasureFound();
	}

	protected override ObjectPool.ObjectType GetTargetObjectType()
	{
		return ObjectPool.ObjectType.kPropParrot;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		this.SetLongPressRequired(true);
		if (this.TreasureFound())
		{
			this.UpdateCompass(false);
			Adventure.SpawnMapPiece(this.mTarget.transform.position);
		}
		else
		{
			// Formatting with "0" drops the decimals, so 3.6 becomes 4.
			float distance = Vector2.Distance(AdventureTreasureHuntParrot.treasurePosition, new Vector2(this.mTarget.transform.localPosition.x, this.mTarget.transform.localPosition.z));
			string key = Helper.Choose<string>(new string[]
			{
				"T_ADVENTURE_PARROT_HUNT_DISTANCE_01",
				"T_ADVENTURE_PARROT_HUNT_DISTANCE_02",
				"T_ADVENTURE_PARROT_HUNT_DISTANCE_03"
			});
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.GetStringWithParams(new string[]
			{
				key,
				"distance",
				distance.ToString("0")
			}), true));
			this.ShowNextElement();
			// The state goes back to available before this same tutorial is requested again on the
			// same parrot.
			this.mState = Tutorial.TutorialState.kStateAvailable;
			TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrot>(this.mTarget);
		}
	}

	/// <summary>
	/// x is world x and y is world z, and zero means unset. The value is not reset after a find.
	/// </summary>
	private static Vector2 treasurePosition = Constant.Vector2.zero;
}
