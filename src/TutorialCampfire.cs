using UnityEngine;

/// <summary>
/// In the evening a sheep asks for a campfire and the campfire is handed out; the day does not
/// turn to night and no quest comes before it is done. Solved after its bubbles.
/// </summary>
public class TutorialCampfire : SheepTutorial
{
	private const int kWoodForCampfire = 1;

	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemCampFire);
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles(GetFirstText(), "T_TUTORIAL_CAMPFIRE_02");
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first words depend on the pasture: a campfire that stands already, no wood to build one,
	/// or the coming night.
	/// </summary>
	private static string GetFirstText()
	{
		if (Object.FindObjectOfType<FireController>() != null)
		{
			return "T_TUTORIAL_CAMPFIRE_01";
		}
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		if (resources != null && !resources.HasResource(Resource.Wood, kWoodForCampfire))
		{
			return "T_TUTORIAL_CAMPFIRE_01_WOOD";
		}
		return "T_TUTORIAL_CAMPFIRE_01_NIGHT";
	}

	/// <summary>
	/// Quests come from here on: the countdown to the first one ends at once, and gem quests are allowed.
	/// </summary>
	public override void OnSolved()
	{
		base.OnSolved();
		GlobalGameObjects.ChallengeController.SkipWaitTime();
		GlobalGameObjects.ChallengeController.AllowGemQuests();
	}

	/// <summary>
	/// Waits for the evening, where DayController holds the time until this tutorial is done.
	/// </summary>
	public override GameObject FindTarget()
	{
		DayController day = GlobalGameObjects.DayController;
		return day != null && day.timeValue >= day.maxTutorialDayTime ? base.FindTarget() : null;
	}
}
