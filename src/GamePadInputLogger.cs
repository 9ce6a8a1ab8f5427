/*
 * Each frame polls analog axes 0–19 of joysticks 1–10 and buttons 0–19 by name, logging any axis
 * reading beyond 0.1 in magnitude and any held button.
 */
using UnityEngine;

public class GamePadInputLogger : MonoBehaviour {

	void Update () {
		for (int joystick = 1; joystick <= 10; joystick++) {
			for (int axis = 0; axis < 20; axis++) {
				string joystickAxis = "joystick " + joystick + " analog " + axis;
				if (Mathf.Abs(Input.GetAxis(joystickAxis)) > 0.1f) {
					Debug.Log("axis : " + joystickAxis + " " + Input.GetAxis(joystickAxis));
				}
			}
		}

		// where 20 is the amount of buttons
		for (int i = 0; i < 20; i++) {
			string joystickButton = "Joystick Button " + i;
			if (Input.GetButton (joystickButton)) {
				Debug.Log ("button : " + joystickButton);
			}
		}
	}
}
