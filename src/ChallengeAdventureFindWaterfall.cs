/// <summary>
/// Adventure step: Find the waterfall.
/// </summary>
public class ChallengeAdventureFindWaterfall : ChallengeAdventure
{
	public ChallengeAdventureFindWaterfall() : base("T_ADVENTURE_WATERFALL_04", 1)
	{
	}
}
