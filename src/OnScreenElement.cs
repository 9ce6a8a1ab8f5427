using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class OnScreenElement {

	public bool gamepadActive { get; private set; }
	public Func<GamePadDirection, OnScreenElement> customGamepadHandler = null;
	public Dictionary<GamePadDirection, OnScreenElement> gamepadNeighbours = new Dictionary<GamePadDirection, OnScreenElement>(new GamePadDirectionComparer());

	protected OnScreenElement() {
	}

	// Called on the currently active GUI object after a directional gamepad input; returns the newly active object.
	public virtual OnScreenElement GamepadInput(GamePadDirection direction) {
		// A custom handler takes priority; a null result falls through to the neighbour table.
		if (customGamepadHandler!=null) {
			OnScreenElement next = customGamepadHandler(direction);
			if (next != null) {
				OnGamepadInactive();
				next.OnGamepadActive();
				return next;
			}
		}
		// Missing or null neighbours keep focus on this element, so edges of a layout stop
		// movement rather than clearing the selection.
		if (!gamepadNeighbours.ContainsKey(direction)) {
			return this;
		}
		if (gamepadNeighbours[direction] == null) {
			return this;
		}
		// Deactivate before activating so only one element is marked active at a time.
		OnGamepadInactive();
		gamepadNeighbours[direction].OnGamepadActive();
		return gamepadNeighbours[direction];
	}

	// Called on the currently active gUI object when the gamepad A button is clicked.
	public virtual void OnGamepadClick() {
	}

	public virtual void OnGamepadActive() {
		gamepadActive = true;
	}

	public virtual void OnGamepadInactive() {
		gamepadActive = false;
	}

	public abstract void Draw();
}
