/*
 * Guides painting the scarecrow. An arrow's callback reports the find-scarecrow challenge near the
 * scarecrow, and two bubbles follow. Then the paint challenge's callback registers a paint colour
 * unlock that depends on the scarecrow's target colour. Solving opens
 * AdventureTreasureHuntScarecrowStart on the same scarecrow.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdventurePaintScarecrow : Adventure
{
	public AdventurePaintScarecrow()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			TutorialElement item = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3));
			item.SetCallback(new TutorialElement.Callback(this.FoundScarecrow));
			this.mTutorialElements.Enqueue(item);
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PAINT_SCARECROW_01", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PAINT_SCARECROW_02", true));
			TutorialElement item2 = new TutorialElementChallenge(this, typeof(ChallengeAdventurePaintScarecrow));
			item2.SetCallback(new TutorialElement.Callback(this.RegisterForUnlockPaint));
			this.mTutorialElements.Enqueue(item2);
			return true;
		}
		return false;
	}

	private void RegisterForUnlockPaint()
	{
		// Turquoise is the default. It becomes purple only when the target is a pasture scarecrow
		// whose ColorTarget asks for turquoise. A target that is missing from the pasture list, or
		// has no ColorTarget, keeps turquoise.
		ItemEnum itemEnum = ItemEnum.ItemColorTurquois;
		List<GameObject> objectsInPasture = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropScarecrow);
		for (int i = 0; i < objectsInPasture.Count; i++)
		{
			// Entries are compared by reference against GetTarget(). The loop stops early only on
			// a match that asks for turquoise.
			if (objectsInPasture[i] == this.GetTarget())
			{
				ColorTarget component = objectsInPasture[i].GetComponent<ColorTarget>();
				if (component != null && component.targetColor == SheepColor.kTurquois)
				{
					itemEnum = ItemEnum.ItemColorPurple;
					break;
				}
			}
		}
		base.RegisterForUnlockItem(itemEnum);
	}

	private void FoundScarecrow()
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		// The checkmark position is the scarecrow's position plus Checkmark.OFFSET_SHEEP.
		Vector3? value = new Vector3?(this.mTarget.transform.position + Checkmark.OFFSET_SHEEP);
		challengeController.OnChallengeProgress<ChallengeAdventureFindScarecrow>(1, true, ItemEnum.PlaceHolder, value);
	}

	protected override ObjectPool.ObjectType GetTargetObjectType()
	{
		return ObjectPool.ObjectType.kPropScarecrow;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntScarecrowStart>(this.mTarget);
	}
}
