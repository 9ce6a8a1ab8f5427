/// <summary>
/// Adventure step: Find the map piece that Santa keeps.
/// </summary>
public class ChallengeAdventureMapSanta : ChallengeAdventure
{
	public ChallengeAdventureMapSanta() : base("T_ADVENTURE_SHEAR_SHEEP_01", 1)
	{
	}
}
