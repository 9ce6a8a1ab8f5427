/// <summary>
/// Adventure step: Find the singing Santa.
/// </summary>
public class ChallengeAdventureFindSanta : ChallengeAdventure
{
	public ChallengeAdventureFindSanta() : base("T_ADVENTURE_ENTERTAIN_SANTA_04", 1)
	{
	}
}
