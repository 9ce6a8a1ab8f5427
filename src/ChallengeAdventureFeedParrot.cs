/// <summary>
/// Adventure step: Feed the parrot.
/// </summary>
public class ChallengeAdventureFeedParrot : ChallengeAdventure
{
	public ChallengeAdventureFeedParrot() : base("T_ADVENTURE_PARROT_FEED_02", 1)
	{
	}
}
