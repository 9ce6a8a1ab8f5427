/// <summary>
/// The save of this device, with the packed bytes (description and compressed save game) that an
/// upload writes.
/// </summary>
public class SnapshotDataLocal : SnapshotData
{
	public byte[] data { get; private set; }

	public SnapshotDataLocal(long _timestamp, long _secondsPlayed, int _sheep, int _gems, string _deviceName, string _installationID, byte[] _data)
		: base(_timestamp, _secondsPlayed, _sheep, _gems, _deviceName, _installationID)
	{
		data = _data;
	}
}
