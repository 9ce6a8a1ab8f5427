/// <summary>
/// Adventure step: Find the map piece of the parrot treasure hunt.
/// </summary>
public class ChallengeAdventureMapParrot : ChallengeAdventure
{
	public ChallengeAdventureMapParrot() : base("T_ADVENTURE_PARROT_HUNT_START_05", 1)
	{
	}
}
