using UnityEngine;
using System;

/// <summary>
/// Keeps track of the state of the game
/// </summary>
public class StateHandler : MonoBehaviour
{
	/// <summary>
	/// The enum of the states of the game, to be consistent throughout the entire game use the one here (this is not extendable).
	/// </summary>
	public enum State
	{
		Loading,
		Game,
		Menu,
		Pause,
		Transition,
		EnvironmentChange,
		CloudSaveReload
	};

	/// <summary>
	/// The current state of the game.
	/// </summary>
	State currentState;
	/// <summary>
	/// Holds the state from before the most recent change; both states start as Loading in Awake.
	/// </summary>
	State lastState;

	/// <summary>
	/// Fires when the game state changes
	/// </summary>
	public event Action<State, State> OnStateChanged;

	public State GetState()
	{
		return currentState;
	}

	public State GetLastState()
	{
		return lastState;
	}

	/// <summary>
	/// Sets the state of the game.
	/// </summary>
	/// <param name="state">The state of the game</param>
	public void SetState(State state)
	{
		// Setting the current state again is ignored, so listeners never see a change from a state
		// to itself and lastState is kept.
		if (state != currentState)
		{
			lastState = currentState;
			currentState = state;
			// Listeners get (previous, new) after both fields are updated, so GetState inside a
			// handler already returns the new state.
			OnStateChanged?.Invoke(lastState, currentState);
		}
	}

	void Awake()
	{
		currentState = State.Loading;
		lastState = State.Loading;
	}
}
