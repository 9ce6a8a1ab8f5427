/// <summary>
/// Adventure step: Build the stake for the ghost.
/// </summary>
public class ChallengeAdventureBuildStake : ChallengeAdventure
{
	public ChallengeAdventureBuildStake() : base("T_ADVENTURE_GHOST_STAKE_04", 1)
	{
	}
}
