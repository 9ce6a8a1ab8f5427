/// <summary>
/// The adventure book's pictures, numbered in the order they are found; the number is the count
/// of pictures that AdventureDisplay.UnlockAdventurePicture reaches with it.
/// </summary>
public enum Adventures
{
	BookIntroduction = 1,
	PiratesHat = 2,
	PiratesParrot = 3,
	TreasureHuntParrot = 4,
	TreasureHuntScarecrow = 5,
	FindSanta = 6,
	ShearSheeps = 7,
	FindWaterfall = 8,
	Fountain = 9
}
