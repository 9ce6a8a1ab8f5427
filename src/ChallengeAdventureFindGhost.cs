/// <summary>
/// Adventure step: Find the ghost.
/// </summary>
public class ChallengeAdventureFindGhost : ChallengeAdventure
{
	public ChallengeAdventureFindGhost() : base("T_ADVENTURE_GHOST_HUNT_05", 1)
	{
	}
}
