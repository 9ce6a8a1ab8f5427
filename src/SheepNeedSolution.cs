/// <summary>
/// What the player (or the pasture) did for a sheep, and which of its needs that answers.
/// </summary>
public static class SheepNeedSolution
{
	public enum Solution
	{
		kApple,
		kBanana,
		kBlackberry,
		kCoffee,
		kColor,
		kFire,
		kHat,
		kHotWaterBottle,
		kInjection,
		kMilk,
		kSled,
		kSwing,
		kTalk,
		kTrampoline
	}

	/// <summary>
	/// Several solutions answer two needs, so one act can clear different bubbles: kCoffee
	/// satisfies kEnergy or kDrink, and OnNeedSolved releases the attention slot when this returns
	/// true for the need shown.
	/// </summary>
	public static bool Solves(Solution solution, FlockSheep.Needs need)
	{
		switch (solution)
		{
		case Solution.kApple:
		case Solution.kBanana:
		case Solution.kBlackberry:
			return need == FlockSheep.Needs.kEat;
		case Solution.kMilk:
			return need == FlockSheep.Needs.kEat || need == FlockSheep.Needs.kDrink;
		case Solution.kCoffee:
			return need == FlockSheep.Needs.kEnergy || need == FlockSheep.Needs.kDrink;
		case Solution.kFire:
		case Solution.kHotWaterBottle:
			return need == FlockSheep.Needs.kHeat;
		case Solution.kInjection:
			return need == FlockSheep.Needs.kPoison || need == FlockSheep.Needs.kHealth;
		case Solution.kColor:
		case Solution.kHat:
		case Solution.kSled:
		case Solution.kSwing:
		case Solution.kTrampoline:
			return need == FlockSheep.Needs.kPlay;
		case Solution.kTalk:
			return need == FlockSheep.Needs.kLove || need == FlockSheep.Needs.kPlay;
		}
		// Every named Solution has a case above, so only a value cast from an int outside the enum
		// reaches this line.
		return false;
	}
}
