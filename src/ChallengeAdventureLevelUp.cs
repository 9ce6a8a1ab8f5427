/// <summary>
/// Adventure step that waits for the next level, when the next step of the book asks for a higher
/// level. PlayerStats reports the level as the (absolute) progress.
/// </summary>
public class ChallengeAdventureLevelUp : ChallengeAdventure
{
	public ChallengeAdventureLevelUp() : base("T_ADVENTURE_LEVEL_UP", 1)
	{
	}

	public override void StartChallenge()
	{
		base.StartChallenge();
		int level = GlobalGameObjects.PlayerStats != null ? GlobalGameObjects.PlayerStats.Level : 0;
		targetAmount = level + 1;
		OnProgress(level, false, ItemEnum.PlaceHolder);
	}

	public override bool ShowTargetAmount()
	{
		return true;
	}
}
