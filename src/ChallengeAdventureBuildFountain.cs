/// <summary>
/// Adventure step: Build the fountain of youth at the waterfall.
/// </summary>
public class ChallengeAdventureBuildFountain : ChallengeAdventure
{
	public ChallengeAdventureBuildFountain() : base("T_ADVENTURE_FOUNTAIN_05", 1)
	{
	}
}
