/*
 * Lets the user switch between an unlimited frame rate and one of six fixed targets. The click
 * handlers change only the mTmp fields and the button colours. Update compares those fields with
 * the applied mUnlimitedFps and mTargetFps, writes Application.targetFrameRate when they differ,
 * and resizes the window. The preset row is drawn only while the rate is limited.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenFrameRate : OnScreenWindow {

	internal class PresetButton : OnScreenButton {

		public int mFps { get; private set; }

		public PresetButton(int fps, Action<PresetButton> handler)
			: base() {
			this.text = ""+fps;
			this.mFps = fps;
			color = Constant.Color.red;
			callback = () => {handler(this);};
		}
	}
	
	private static readonly int DEFAULT_TARGET_FPS = 60;

	public bool mUnlimitedFps = true;
	public bool mTmpUnlimitedFps = true;

	public int mTargetFps = DEFAULT_TARGET_FPS;
	public int mTmpTargetFps = DEFAULT_TARGET_FPS;

	private OnScreenButton mBtnUnlimitedFps;
	private List<PresetButton> mPresetButtons;

	public override string windowTitle { get { return "Frame Rate"; } }

	protected void Awake()
	{
		rect = new Rect( 20f, 20f, Screen.width / 5, Screen.height / 5f );

		// -1 requests the platform default rate, which matches mUnlimitedFps starting as true.
		Application.targetFrameRate = -1;
		
		mBtnUnlimitedFps = new OnScreenButton() {text = "Unlimited FPS", callback=BtnUnlimitedFps_Clicked, color = Constant.Color.green};
		mPresetButtons = new List<PresetButton>();
		mPresetButtons.Add(new PresetButton(1, PresetButton_Clicked));
		mPresetButtons.Add(new PresetButton(2, PresetButton_Clicked));
		mPresetButtons.Add(new PresetButton(5, PresetButton_Clicked));
		mPresetButtons.Add(new PresetButton(10, PresetButton_Clicked));
		mPresetButtons.Add(new PresetButton(30, PresetButton_Clicked));
		mPresetButtons.Add(new PresetButton(60, PresetButton_Clicked));

		for (int i = 0; i < mPresetButtons.Count; ++i) {
			if (i != 0) {
				mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Left, mPresetButtons[i - 1]);
			}
			if (i < mPresetButtons.Count - 1 ) {
				mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Right, mPresetButtons[i + 1]);
			}
			// Every preset goes Up to the toggle, but Down from the toggle reaches only the first
			// preset.
			mPresetButtons[i].gamepadNeighbours.Add(GamePadDirection.Up, mBtnUnlimitedFps);
		}
		
		mBtnUnlimitedFps.gamepadNeighbours.Add(GamePadDirection.Down, mPresetButtons[0]);

		firstSelected = mBtnUnlimitedFps;
	}

	private void BtnUnlimitedFps_Clicked() {
		mTmpUnlimitedFps = !mTmpUnlimitedFps;
		// Toggling turns every preset red, since Update then puts the target back to the 60
		// default.
		mBtnUnlimitedFps.color = mTmpUnlimitedFps ? Constant.Color.green : Constant.Color.red;
		foreach (PresetButton b in mPresetButtons) {
			b.color = Constant.Color.red;
		}
	}

	private void PresetButton_Clicked(PresetButton button) {
		foreach (PresetButton b in mPresetButtons) {
			b.color = b == button ? Constant.Color.green : Constant.Color.red;
			mTmpTargetFps = button.mFps;
		}
	}
	
	protected void Update() {
		if (mTmpUnlimitedFps != mUnlimitedFps) {
			// Entering limited mode applies mTargetFps. It can change only while limited and is
			// reset to 60 on every toggle, so it is always 60 at this point.
			Application.targetFrameRate = mTmpUnlimitedFps ? -1 : mTargetFps;
			// The limited layout is larger: on a 1920x1080 screen it grows from 384x216 to 540x
			// about 309.
			rect.width = mTmpUnlimitedFps ? Screen.width / 5f : Screen.height / 2f;
			rect.height = mTmpUnlimitedFps ? Screen.height / 5f : Screen.height / 3.5f;
			mTargetFps = DEFAULT_TARGET_FPS;
			mTmpTargetFps = DEFAULT_TARGET_FPS;
			mUnlimitedFps = mTmpUnlimitedFps;
		}

		// Runs only in limited mode, so a preset picked while unlimited is not applied, and the
		// next toggle's reset discards it.
		if (!mUnlimitedFps && mTmpTargetFps != mTargetFps) {
			Application.targetFrameRate = mTmpTargetFps;
			mTargetFps = mTmpTargetFps;
		}
	}
	
	protected override void DrawWindow() {
		GUILayout.BeginVertical();
		mBtnUnlimitedFps.Draw();
		if( !mUnlimitedFps ) {
			GUILayout.BeginHorizontal();
			foreach (PresetButton b in mPresetButtons) {
				b.Draw();
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
	}
}
