/// <summary>
/// Adventure step: Find the parrot (counted when it is fed).
/// </summary>
public class ChallengeAdventureFindParrot : ChallengeAdventure
{
	public ChallengeAdventureFindParrot() : base("T_ADVENTURE_PIRATES_PARROT_05", 1)
	{
	}
}
