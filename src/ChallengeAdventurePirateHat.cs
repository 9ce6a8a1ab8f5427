/// <summary>
/// Adventure step: Put the pirate hat on a sheep.
/// </summary>
public class ChallengeAdventurePirateHat : ChallengeAdventure
{
	public ChallengeAdventurePirateHat() : base("T_ADVENTURE_PIRATES_HAT_03", 1)
	{
	}
}
