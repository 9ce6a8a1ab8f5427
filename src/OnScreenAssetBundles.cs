/*
 * Shows one button for each supported asset bundle definition and highlights the definition in use
 * in green. Clicking a different one stores that definition, saves the game and reloads it. The
 * buttons are chained left and right, in list order, for gamepad navigation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenAssetBundles : OnScreenWindow {

	internal class PresetButton : OnScreenButton {
		public PresetButton(string text, Action<PresetButton> callback) {
			this.text = text;
			this.callback = () => {callback(this);};
		}

		public void ReloadAssetBundles() {
			// Clicking the definition that is already in use does nothing, so no save or reload
			// happens.
			if (text != AssetBundleManager.instance.GetDefinition()) {
				AssetBundleManager.instance.SetDefinition(text);
				GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kTriggeredByUser, true);
				GlobalGameObjects.SaveGameManager.ReloadGame();
			}
		}

		public void SetActive(bool active) {
			this.color = active ? Constant.Color.green : Constant.Color.white;
		}
	}
	
	List<PresetButton> mBtnPresets;
	
	public override string windowTitle { get { return "AssetBundles"; } }

	private void Awake() {
		mBtnPresets = new List<PresetButton>();
		List<AssetBundleDefinition> supportedDefinitions = AssetBundleManager.instance.GetSupportedDefinitions();
		for (int i=0; i<supportedDefinitions.Count; i++) {
			mBtnPresets.Add(new PresetButton(supportedDefinitions[i].name, PresetButton_Click));
			mBtnPresets[i].SetActive(false);
		}
		
		for (int i = 0; i < mBtnPresets.Count; ++i) {
			if (i > 0) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Left, mBtnPresets[i - 1]);
			}
			if (i < mBtnPresets.Count - 1) {
				mBtnPresets[i].gamepadNeighbours.Add(GamePadDirection.Right, mBtnPresets[i + 1]);
			}
		}
		
		// Throws when no definitions are supported, because the list is then empty.
		firstSelected = mBtnPresets[0];
	}

	private void PresetButton_Click(PresetButton btn) {
		for (int i=0; i<mBtnPresets.Count; i++) {
			// Only the clicked button turns green, and this happens before the reload is
			// requested.
			mBtnPresets[i].SetActive(mBtnPresets[i] == btn);
		}
		btn.ReloadAssetBundles();
	}

	protected override void DrawWindow() {
		GUILayout.BeginHorizontal();
		foreach (PresetButton b in mBtnPresets) {
			b.Draw();	
		}
		GUILayout.EndHorizontal();
	}

	protected override void OnWindowOpened() {
		string currentDefinition = AssetBundleManager.instance.GetDefinition();
		// With no current definition, every button keeps its earlier highlight and firstSelected
		// is left unchanged.
		if (!String.IsNullOrEmpty(currentDefinition)) {
			for (int i = 0; i < mBtnPresets.Count; i++) {
				if (mBtnPresets[i].text == currentDefinition) {
					mBtnPresets[i].SetActive(true);
					firstSelected = mBtnPresets[i];
				} else {
					mBtnPresets[i].SetActive(false);
				}
			}
		}
	}
}
