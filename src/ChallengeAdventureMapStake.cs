/// <summary>
/// Adventure step: Find the map piece of the stake treasure hunt.
/// </summary>
public class ChallengeAdventureMapStake : ChallengeAdventure
{
	public ChallengeAdventureMapStake() : base("T_ADVENTURE_STAKE_MAP_03", 1)
	{
	}
}
