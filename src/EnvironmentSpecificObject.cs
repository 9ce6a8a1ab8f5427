using UnityEngine;

/// <summary>
/// Behaviour that belongs to one environment only (e.g. the tumbleweeds of the desert). The
/// EnvironmentsManager adds it when its environment starts and removes it when the environment
/// changes.
/// </summary>
public abstract class EnvironmentSpecificObject : MonoBehaviour
{
	/// <summary>
	/// The environment is being left: clean up what this behaviour put into the world.
	/// </summary>
	public abstract void OnChanged();

	/// <summary>
	/// The environment has started, at the start of the game or after a change.
	/// </summary>
	public abstract void Initialze(bool isGameStart);
}
