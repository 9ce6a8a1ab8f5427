/// <summary>
/// Adventure step: Paint the scarecrow.
/// </summary>
public class ChallengeAdventurePaintScarecrow : ChallengeAdventure
{
	public ChallengeAdventurePaintScarecrow() : base("T_ADVENTURE_PAINT_SCARECROW_03", 1)
	{
	}
}
