/// <summary>
/// Adventure step: Find the scarecrow (counted when it is painted).
/// </summary>
public class ChallengeAdventureFindScarecrow : ChallengeAdventure
{
	public ChallengeAdventureFindScarecrow() : base("T_ADVENTURE_FIND_SCARECROW_06", 1)
	{
	}
}
