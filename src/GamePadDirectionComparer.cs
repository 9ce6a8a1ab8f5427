/*
 * Compares gamepad directions by value and hashes each one by its underlying integer, so they can
 * key a dictionary.
 */
using System.Collections.Generic;

public class GamePadDirectionComparer : IEqualityComparer<GamePadDirection> {

	public GamePadDirectionComparer() {
	}

	public bool Equals(GamePadDirection x, GamePadDirection y) {
		return x == y;
	}

	public int GetHashCode(GamePadDirection x) {
		return (int)x;
	}
}
