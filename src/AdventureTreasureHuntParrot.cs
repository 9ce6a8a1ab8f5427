using System;
using UnityEngine;

/// <summary>
/// Compass hunt: the player drags the parrot until it is within 0.75 units of a hidden spot. A
/// static position keeps that spot across retries.
/// </summary>
public class AdventureTreasureHuntParrot : Adventure
{
	public AdventureTreasureHuntParrot()
	{
	}

	private void SetLongPressRequired(bool required)
	{
		Dragable component = this.mTarget.GetComponent<Dragable>();
		if (component != null)
		{
			component.requiresLongpress = required;
		}
	}

	private void UpdateCompass(bool enable)
	{
		// Passing true also finds inactive compasses, so a hidden compass can be shown again.
		Compass[] componentsInChildren = this.mTarget.GetComponentsInChildren<Compass>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].gameObject.SetActive(enable);
			if (enable)
			{
				componentsInChildren[i].UpdateAngle(AdventureTreasureHuntParrot.treasurePosition);
			}
		}
	}

	private bool TreasureFound()
	{
		// The treasure is stored as (x, z) in a Vector2, so .y is compared with the target's z.
		float num = AdventureTreasureHuntParrot.treasurePosition.x - this.mTarget.transform.localPosition.x;
		float num2 = AdventureTreasureHuntParrot.treasurePosition.y - this.mTarget.transform.localPosition.z;
		float num3 = num * num + num2 * num2;
		float num4 = 0.75f;
		// Squared distances avoid a square root. For example, dx 0.5 and dz 0.5 give 0.5 < 0.5625,
		// so the treasure counts as found.
		return num3 < num4 * num4;
	}

	protected override bool OnStart()
	{
		if (!base.OnStart())
		{
			return false;
		}
		this.alsoReactToTargetRemovedIfOutOfElements = true;
		// Zero marks "not chosen yet". A retry reuses the existing spot.
		if (AdventureTreasureHuntParrot.treasurePosition.Equals(Constant.Vector2.zero))
		{
			WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
			float num = 5f;
			float num2 = num * num;
			float num3 = 0f;
			// Re-rolls until the spot is at least 5 units from the parrot (squared 25), kept 1
			// unit inside the world bounds. This never ends if the world has no such spot.
			while (num3 < num2)
			{
				AdventureTreasureHuntParrot.treasurePosition = new Vector2(UnityEngine.Random.Range(worldConstraints.worldMin.x + 1f, worldConstraints.worldMax.x - 1f), UnityEngine.Random.Range(worldConstraints.worldMin.y + 1f, worldConstraints.worldMax.y - 1f));
				float num4 = AdventureTreasureHuntParrot.treasurePosition.x - this.mTarget.transform.localPosition.x;
				float num5 = AdventureTreasureHuntParrot.treasurePosition.y - this.mTarget.transform.localPosition.z;
				num3 = num4 * num4 + num5 * num5;
			}
		}
		// Lets the parrot be dragged without a long press during the hunt. OnSolved restores the
		// long press.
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
			// Reports the remaining distance rounded to a whole number, inside one of three random
			// hint bubbles.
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
			// Resets to available and reopens this same step on the parrot, so a miss starts
			// another round.
			this.mState = Tutorial.TutorialState.kStateAvailable;
			TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrot>(this.mTarget);
		}
	}

	private static Vector2 treasurePosition = Constant.Vector2.zero;
}
