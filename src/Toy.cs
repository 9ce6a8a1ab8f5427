using UnityEngine;

/// <summary>
/// A prop that one sheep at a time plays with. It tells listeners when it is free again and
/// counts the player's taps during a ride for the analytics.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Toy")]
public class Toy : SheepTargetProp
{
	public delegate void ToyDelegate();
	// Raised when the sheep playing with the toy has left it.
	public ToyDelegate OnToyFree;

	public enum TapState
	{
		kNone,
		kSuccess,
		kFail,
	}

	// Taps of the ride going on, and the rounds (e.g. jumps) finished in it.
	private int mSuccessfulTaps = 0;
	private int mFailedTaps = 0;
	private int mRounds = 0;

	/// <summary>
	/// Where the sheep goes to start playing: by default the spot beside the toy facing it.
	/// </summary>
	public virtual Vector3 GetPositionToPlay(Vector3 userPosition)
	{
		Vector2 offset = GetOffset(false);
		Vector3 position = transform.position;
		position.x += userPosition.x < position.x ? -offset.x : offset.x;
		position.z += offset.y;
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator != null)
		{
			position.y = worldGenerator.GetGroundHeight(position);
		}
		return position;
	}

	/// <summary>
	/// Records how the player's last tap went.
	/// </summary>
	protected void SetTapState(TapState tapState)
	{
		if (tapState == TapState.kSuccess)
		{
			mSuccessfulTaps++;
		}
		else if (tapState == TapState.kFail)
		{
			mFailedTaps++;
		}
	}

	/// <summary>
	/// Closes one round of the ride (e.g. a jump).
	/// </summary>
	protected void CaptureAnalyticsState()
	{
		mRounds++;
	}

	/// <summary>
	/// Sends the ride's counts under the toy's category and starts counting anew.
	/// </summary>
	protected void LogAnalyticsEvents(string category, bool aborted)
	{
		GoogleAnalyticsHandler.LogEvent(category, aborted ? "ride aborted" : "ride finished", mRounds);
		GoogleAnalyticsHandler.LogEvent(category, "successful taps", mSuccessfulTaps);
		GoogleAnalyticsHandler.LogEvent(category, "failed taps", mFailedTaps);
		mRounds = 0;
		mSuccessfulTaps = 0;
		mFailedTaps = 0;
	}

	/// <summary>
	/// Tells the listeners that nobody plays with the toy any more.
	/// </summary>
	protected void ReleaseToy()
	{
		if (OnToyFree != null)
		{
			OnToyFree();
		}
	}
}
