using System;

/// <summary>
/// A reward packed into a few bytes (as a social quest carries it): one byte per ResourceType
/// slot. Bytes shorter than the layout read as zero for the missing slots.
/// </summary>
public class ResourcePackage
{
	private static readonly int kSlotCount = Enum.GetValues(typeof(ResourceType)).Length;

	private byte[] mBytes = new byte[kSlotCount];

	public byte[] Bytes
	{
		get
		{
			return (byte[])mBytes.Clone();
		}
		set
		{
			mBytes = new byte[kSlotCount];
			if (value != null)
			{
				Buffer.BlockCopy(value, 0, mBytes, 0, Math.Min(value.Length, kSlotCount));
			}
		}
	}

	/// <summary>
	/// The value of a slot, an int of ResourceType; 0 for a slot outside the layout.
	/// </summary>
	public byte GetInfo(int slot)
	{
		if (slot < 0 || slot >= mBytes.Length)
		{
			return 0;
		}
		return mBytes[slot];
	}
}
