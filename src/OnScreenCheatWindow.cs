/*
 * Builds a cheat window whose buttons are laid out in two columns. Most buttons push a key code
 * onto the shared cheat queue, and the last three call game code directly. Awake links buttons up
 * and down within each column and left and right between row partners. DrawWindow draws the first
 * half of the list on the left and the rest on the right.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenCheatWindow : OnScreenWindow {

	internal class CheatKey : OnScreenButton {

		public CheatKey(string label, Action callback)
			: base() {
			this.text = label;
			this.callback = callback;
		}
	}

	internal class KeyboardCheat : CheatKey {
		public KeyboardCheat(string label, KeyCode key)
			: base(label, () => {GlobalGameObjects.Cheats.CheatQueue.Enqueue(key);}) {
		}
	}

	List<CheatKey> mCheats = new List<CheatKey>();

	public override string windowTitle { get { return "Cheats"; } }

	protected void Awake() {
		// The width is 40% of the screen. The height set here is overwritten by DrawWindow on
		// every draw.
		rect = new Rect(20f, 20f, Screen.width / 2.5f, Screen.height * 0.67f );

		mCheats.Add(new KeyboardCheat("Spawn Sheep", GlobalGameObjects.Cheats.keyToSpawnSheep));
		mCheats.Add(new KeyboardCheat("Kill Sheep", GlobalGameObjects.Cheats.keyToKillSheep));
		mCheats.Add(new KeyboardCheat("Spawn Heart", GlobalGameObjects.Cheats.keyToSpawnHeart));
		mCheats.Add(new KeyboardCheat("Spawn Happy Star", GlobalGameObjects.Cheats.keyToSpawnHappyStarsFromSheep));
		mCheats.Add(new KeyboardCheat("Spawn Consumables", GlobalGameObjects.Cheats.keyToSpawnEachConsumable));
		mCheats.Add(new KeyboardCheat("Remove Consumables", GlobalGameObjects.Cheats.keyToRemoveAllConsumables));
		mCheats.Add(new KeyboardCheat("Spawn Thunder Cloud", GlobalGameObjects.Cheats.keyToSpawnThunderCloud));
		mCheats.Add(new KeyboardCheat("Grow Fruits", GlobalGameObjects.Cheats.keyToGrowFruits));
		mCheats.Add(new KeyboardCheat("Start Challenge", GlobalGameObjects.Cheats.keyToStartChallenge));
		mCheats.Add(new KeyboardCheat("Add Level", GlobalGameObjects.Cheats.keyToAddLevel));
		mCheats.Add(new KeyboardCheat("Unlock All Items", GlobalGameObjects.Cheats.keyToUnlockAllItems));
		mCheats.Add(new KeyboardCheat("Increase Pasture", GlobalGameObjects.Cheats.keyToIncreasePasture));
		mCheats.Add(new KeyboardCheat("Make Needs Appear", GlobalGameObjects.Cheats.keyToMakeNeedsAppear));
		mCheats.Add(new KeyboardCheat("Toggle Hud", GlobalGameObjects.Cheats.keyToHideHud));
		mCheats.Add(new KeyboardCheat("Toggle Challenges", GlobalGameObjects.Cheats.keyToHideChallenges));
		mCheats.Add(new CheatKey("Give Gems", () => {GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, 1000, false);}));
		mCheats.Add(new CheatKey("Toggle Ads", () => {Config.ToggleAds();}));
		mCheats.Add(new CheatKey("Toogle TV", () => {Config.UseTvLayout(!Config.IsTvLayout());}));

		// Half is mCheats.Count / 2. With 18 cheats, indices 0–8 form the left column and 9–17 the
		// right. With an odd count the extra button goes to the right column, e.g. 19 gives 9 on
		// the left and 10 on the right.
		for (int i = 0; i < mCheats.Count / 2; ++i) {
			if (i != 0) {
				mCheats[i].gamepadNeighbours.Add(GamePadDirection.Up, mCheats[i - 1]);
			}
			if (i < mCheats.Count / 2 - 1) {
				mCheats[i].gamepadNeighbours.Add(GamePadDirection.Down, mCheats[i + 1]);
			}
			// Row i pairs with i + half, so with 18 cheats, button 3 pairs with button 12.
			if (i + mCheats.Count / 2 < mCheats.Count ) {
				mCheats[i].gamepadNeighbours.Add(GamePadDirection.Right, mCheats[i + mCheats.Count / 2]);
				mCheats[i + mCheats.Count / 2].gamepadNeighbours.Add(GamePadDirection.Left, mCheats[i]);
			}
		}

		// Right-column buttons link up and down only within their own column. Their Left links
		// were added above, so with an odd count the last right-column button gets no Left link.
		for (int i = mCheats.Count / 2; i < mCheats.Count; ++i) {
			if (i != mCheats.Count / 2) {
				mCheats[i].gamepadNeighbours.Add(GamePadDirection.Up, mCheats[i - 1]);
			}
			if (i < mCheats.Count - 1 ) {
				mCheats[i].gamepadNeighbours.Add(GamePadDirection.Down, mCheats[i + 1]);
			}
		}

		firstSelected = mCheats[0];
	}

	protected override void DrawWindow() {
		GUILayout.BeginVertical();
		// Height is (BUTTON_HEIGHT + 12) times (half + 1): one row for each left-column button
		// plus one extra row.
		rect.height = ((OnScreenWindowManager.BUTTON_HEIGHT + 12f) * (mCheats.Count / 2) + OnScreenWindowManager.BUTTON_HEIGHT + 12f);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		for (int i = 0; i < mCheats.Count / 2; ++i) {
			mCheats[i].Draw();
		}
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		for (int i = mCheats.Count / 2; i < mCheats.Count; ++i) {
			mCheats[i].Draw();
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	private void DrawCheatKey(string name, KeyCode cheatKey) {
		if (GUILayout.Button(name)) {
			GlobalGameObjects.Cheats.CheatQueue.Enqueue(cheatKey);
		}
	}
}
