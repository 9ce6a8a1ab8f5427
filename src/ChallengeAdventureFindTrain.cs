/// <summary>
/// Adventure step: Find the winter train.
/// </summary>
public class ChallengeAdventureFindTrain : ChallengeAdventure
{
	public ChallengeAdventureFindTrain() : base("T_ADVENTURE_FIND_TRAIN_05", 1)
	{
	}
}
