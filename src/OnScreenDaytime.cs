/*
 * Offers four buttons that set the day controller's time value to fixed values, linked left and
 * right for gamepad navigation.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnScreenDaytime : OnScreenWindow {

	internal class PresetButton : OnScreenButton {
        public PresetButton(string text, float time) {
            this.text = text;
            this.time = time;
            this.callback = () => {
                GlobalGameObjects.DayController.timeValue = time;
            };
        }

        public float time { get; private set; }
    }

	List<PresetButton> mBtnPresets;

	public override string windowTitle { get { return "Daytime"; } }

	protected void Awake() {
		// A third of the screen wide, and tall enough for two button heights plus 50 pixels.
		rect = new Rect( 0f, 0f, Screen.width / 3, OnScreenWindowManager.BUTTON_HEIGHT * 2 + 50f );
		
		mBtnPresets = new List<PresetButton>();
		mBtnPresets.Add(new PresetButton("Sunrise", 0.2f));
		mBtnPresets.Add(new PresetButton("Midday", 0.5f));
		mBtnPresets.Add(new PresetButton("Sunset", 0.8f));
		// Midnight is 0 but sits last, so the buttons run in day order starting at sunrise, not in
		// numeric order.
		mBtnPresets.Add(new PresetButton("Midnight", 0f));
		
		for (int i = 0; i < mBtnPresets.Count; ++i) {
			if (i > 0) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Left, mBtnPresets[i - 1]);
			}
			if (i < mBtnPresets.Count - 1 ) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Right, mBtnPresets[i + 1]);
			}
		}
		
		firstSelected = mBtnPresets[0];
	}

	protected override void DrawWindow() {
		GUILayout.BeginHorizontal();
		foreach (PresetButton b in mBtnPresets) {
			b.Draw();
		}
		GUILayout.EndHorizontal();
	}
}
