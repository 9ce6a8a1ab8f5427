/*
 * A GUILayout button that runs its callback when clicked with the mouse or through the gamepad. It
 * is tinted by its color and darkened while it has gamepad focus.
 */
using UnityEngine;
using System;

public class OnScreenButton : OnScreenElement {

	public Rect rect { get; private set; }

	public Action callback;

	public bool updateRect = false;
	public string text = "Button";
	public Color color = new Color(1f, 1f, 1f, 1f);

	public OnScreenButton()
		: base() {
	}
	
	public override void OnGamepadClick() {
		if (callback != null) {
			callback();
		}
	}

	public override void Draw() {
		Color tmpColor = GUI.color;
		if (gamepadActive) {
			// Subtracting 0.7 leaves alpha alone, so white becomes grey at 0.3 per channel.
			GUI.color = color - new Color(0.7f, 0.7f, 0.7f, 0f);
		}
		else {
			GUI.color = color;
		}
		if (GUILayout.Button(text) && callback != null) {
			callback();
		}
		GUI.color = tmpColor;
		if (updateRect) {
			rect = GUILayoutUtility.GetLastRect();
		}
	}
}
