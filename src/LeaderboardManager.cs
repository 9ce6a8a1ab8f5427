/*
 * Opens the global all-time leaderboard and submits the player's current level as the score.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour, ISavegameSerializeable {
	
	private const string MODULE_IDENTIFIER 			= "DefaultModule";
	private const string LEADERBOARD_IDENTIFIER 	= "grp.com.hg.cloudsandsheep2.lb.level";

	[SaveGameValue]
	private int level = 0;
	
	public void ShowLeaderboardPopup() {
		galrerel.SocialGamingManager.Instance.ShowLeaderboard(LEADERBOARD_IDENTIFIER, galrerel.SocialGamingManager.LeaderboardContext.GLOBAL, galrerel.SocialGamingManager.LeaderboardTimescope.COMPLETE);
	}
	
	public void UpdateLeaderboard() {
		// The score is read from PlayerStats.Level at call time.
		galrerel.SocialGamingManager.Instance.SendScore(LEADERBOARD_IDENTIFIER, GlobalGameObjects.PlayerStats.Level);
	}
	
	public void OnLoad (List<Type> attributes) {
	
	}
}
