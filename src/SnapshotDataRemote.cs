using galrerel;

/// <summary>
/// The save in the cloud, with the platform's snapshot it was read from and is written back to.
/// </summary>
public class SnapshotDataRemote : SnapshotData
{
	public CloudStorageSnapshot snapshot { get; private set; }

	public SnapshotDataRemote(long _timestamp, long _secondsPlayed, int _sheep, int _gems, string _deviceName, string _installationID, CloudStorageSnapshot _snapshot)
		: base(_timestamp, _secondsPlayed, _sheep, _gems, _deviceName, _installationID)
	{
		snapshot = _snapshot;
	}

	/// <summary>
	/// Takes over the local save's description and bytes, ready to save the snapshot.
	/// </summary>
	public void Update(long _timestamp, long _secondsPlayed, int _sheep, int _gems, string _deviceName, string _installationID, byte[] _data)
	{
		SetValues(_timestamp, _secondsPlayed, _sheep, _gems, _deviceName, _installationID);
		snapshot.Data = _data;
	}
}
