using System.Collections.Generic;

/// <summary>
/// Compares and hashes by the enum's integer value, for dictionaries keyed by Environments.
/// </summary>
public class EnvironmentsComparer : IEqualityComparer<Environments>
{
	public bool Equals(Environments x, Environments y)
	{
		return x == y;
	}

	public int GetHashCode(Environments x)
	{
		return (int)x;
	}
}
