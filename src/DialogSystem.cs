using System;
using UnityEngine;

/// <summary>
/// Scene object through which dialogs tell the game that they have ended; whoever waits for the
/// end of the daily reward dialog puts its action on onDailyRewardEnded.
/// </summary>
public class DialogSystem : MonoBehaviour
{
	// Called by the daily reward popup when its reward has been collected.
	public Action onDailyRewardEnded;
}
