using System.Collections.Generic;

/// <summary>
/// Compares and hashes by the enum's integer value, for dictionaries keyed by ItemEnum.
/// </summary>
public class ItemEnumComparer : IEqualityComparer<ItemEnum>
{
	public bool Equals(ItemEnum x, ItemEnum y)
	{
		return x == y;
	}

	public int GetHashCode(ItemEnum x)
	{
		return (int)x;
	}
}
