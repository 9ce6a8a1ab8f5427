/// <summary>
/// Game environments are numbered 0 to 3, with kUndefined as -1.
/// </summary>
public enum Environments
{
	kUndefined = -1,

	kFarm = 0,
	kPirate = 1,
	kWildWest = 2,
	kWinter = 3
}
