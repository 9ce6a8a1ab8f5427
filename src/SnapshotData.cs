using System;

/// <summary>
/// What a cloud save says about itself: when it was saved, play time, flock size, gems and the
/// device and installation that saved it.
/// </summary>
public class SnapshotData
{
	public long timestamp { get; protected set; }
	public long secondsPlayed { get; protected set; }
	public int sheep { get; protected set; }
	public int gems { get; protected set; }
	public string deviceName { get; protected set; }
	public string installationID { get; protected set; }

	public SnapshotData(long _timestamp, long _secondsPlayed, int _sheep, int _gems, string _deviceName, string _installationID)
	{
		SetValues(_timestamp, _secondsPlayed, _sheep, _gems, _deviceName, _installationID);
	}

	/// <summary>
	/// The texts shown for the save (date, time of day, sheep, gems, device); all empty for a save
	/// that holds no description.
	/// </summary>
	public void GetString(out string date, out string time, out string sheepText, out string gemsText, out string device)
	{
		if (timestamp <= 0)
		{
			date = time = sheepText = gemsText = device = string.Empty;
			return;
		}
		DateTime saved = new DateTime(timestamp);
		date = saved.ToShortDateString();
		time = saved.ToShortTimeString();
		sheepText = sheep.ToString();
		gemsText = gems.ToString();
		device = deviceName ?? string.Empty;
	}

	protected void SetValues(long _timestamp, long _secondsPlayed, int _sheep, int _gems, string _deviceName, string _installationID)
	{
		timestamp = _timestamp;
		secondsPlayed = _secondsPlayed;
		sheep = _sheep;
		gems = _gems;
		deviceName = _deviceName;
		installationID = _installationID;
	}
}
