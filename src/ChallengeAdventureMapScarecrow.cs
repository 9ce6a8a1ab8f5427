/// <summary>
/// Adventure step: Find the map piece of the scarecrow treasure hunt.
/// </summary>
public class ChallengeAdventureMapScarecrow : ChallengeAdventure
{
	public ChallengeAdventureMapScarecrow() : base("T_ADVENTURE_SCARECROW_MAP_04", 1)
	{
	}
}
