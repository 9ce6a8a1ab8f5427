/// <summary>
/// Adventure step: Find the adventure book (solved when it is bought).
/// </summary>
public class ChallengeAdventureFindBook : ChallengeAdventure
{
	public ChallengeAdventureFindBook() : base("T_ADVENTURE_CHEST_START_04", 1)
	{
	}
}
