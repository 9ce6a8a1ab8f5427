/// <summary>
/// Adventure step: Find the pirate ship (counted at the pirate hat).
/// </summary>
public class ChallengeAdventureFindShip : ChallengeAdventure
{
	public ChallengeAdventureFindShip() : base("T_ADVENTURE_BOOK_05", 1)
	{
	}
}
