/// <summary>
/// Adventure step: Find the tribe.
/// </summary>
public class ChallengeAdventureFindTribe : ChallengeAdventure
{
	public ChallengeAdventureFindTribe() : base("T_ADVENTURE_FIND_TRIBE_05", 1)
	{
	}
}
