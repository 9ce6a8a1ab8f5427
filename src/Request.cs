/// <summary>
/// The resources asked for or given in a social gift request. Bytes is what travels with the
/// platform's request: one byte per resource, happy stars, wool, wood, petals.
/// </summary>
public class Request
{

	public byte HappyStarAmount;
	public byte WoolAmount;
	public byte WoodAmount;
	public byte PetalAmount;

	public Request()
	{
	}

	public Request(byte happyStarAmount, byte woolAmount, byte woodAmount, byte petalAmount)
	{
		HappyStarAmount = happyStarAmount;
		WoolAmount = woolAmount;
		WoodAmount = woodAmount;
		PetalAmount = petalAmount;
	}

	public byte[] Bytes
	{
		get { return new byte[] { HappyStarAmount, WoolAmount, WoodAmount, PetalAmount }; }
		set
		{
			// Data that is too short leaves the missing amounts at zero.
			byte[] data = value ?? new byte[0];
			HappyStarAmount = data.Length > 0 ? data[0] : (byte)0;
			WoolAmount = data.Length > 1 ? data[1] : (byte)0;
			WoodAmount = data.Length > 2 ? data[2] : (byte)0;
			PetalAmount = data.Length > 3 ? data[3] : (byte)0;
		}
	}
}
