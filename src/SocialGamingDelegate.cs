/*
 * Forwards each platform callback to a game manager reached through GlobalGameObjects, checking
 * that manager for null first, so a callback that arrives before the manager exists is dropped
 * without error. The module identifier only appears in the login, login-failed and logout log
 * lines; no forwarded call receives it. Request callbacks go straight to RequestManager's static
 * methods.
 */
using System.Collections.Generic;
using galrerel;

/// <summary>
/// Hands the platform's social gaming answers to the game: sign-in state to the cloud save,
/// achievements to the AchievementManager, the level to the leaderboard, gift requests to the
/// RequestManager.
/// </summary>
public class SocialGamingDelegate : SocialGamingManager.Delegate
{
	public void OnLogin(string moduleIdentifier)
	{
		UnityEngine.Debug.Log("onLogin(" + moduleIdentifier + ")");
		// A successful login does three things in order: the cloud save learns of it, achievement
		// information is requested, and the leaderboard is updated; each step is skipped on its
		// own if its manager is missing.
		if (GlobalGameObjects.CloudStorageManager != null)
		{
			GlobalGameObjects.CloudStorageManager.OnLogin();
		}
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.RequestAchievementInformation();
		}
		// The leaderboard update also needs PlayerStats; without it nothing is updated, even when
		// the leaderboard manager exists.
		if (GlobalGameObjects.LeaderboardManager != null && GlobalGameObjects.PlayerStats != null)
		{
			GlobalGameObjects.LeaderboardManager.UpdateLeaderboard();
		}
	}

	public void OnLoginFailed(string moduleIdentifier)
	{
		UnityEngine.Debug.Log("onLoginFailed(" + moduleIdentifier + ")");
		if (GlobalGameObjects.CloudStorageManager != null)
		{
			GlobalGameObjects.CloudStorageManager.OnLoginFailed();
		}
	}

	public void OnLogout(string moduleIdentifier)
	{
		UnityEngine.Debug.Log("onLogout(" + moduleIdentifier + ")");
		if (GlobalGameObjects.CloudStorageManager != null)
		{
			GlobalGameObjects.CloudStorageManager.OnLogout();
		}
	}

	/// <summary>
	/// The achievement list is handed on as received; which module sent it is not passed along.
	/// </summary>
	public void OnAchievementsReceived(string moduleIdentifier, List<SocialGamingManager.Achievement> achievements)
	{
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.OnAchievementsReceived(achievements);
		}
	}

	public void OnFailedToReceiveAchievements(string moduleIdentifier)
	{
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.OnFailedToReceiveAchievements();
		}
	}

	public void OnAchievementSubmitted(string moduleIdentifier, string achievementIdentifier)
	{
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.OnAchievementSubmitted(achievementIdentifier);
		}
	}

	public void OnAchievementUnlocked(string moduleIdentifier, string achievementIdentifier)
	{
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.OnAchievementUnlocked(achievementIdentifier);
		}
	}

	public void OnFailedToSubmitAchievement(string moduleIdentifier, string achievementIdentifier)
	{
		if (GlobalGameObjects.AchievementManager != null)
		{
			GlobalGameObjects.AchievementManager.OnFailedToSubmitAchievement(achievementIdentifier);
		}
	}

	public void OnRequestSent(string moduleIdentifier, SocialGamingManager.Request request)
	{
		// There is no null check here, since these calls reach RequestManager statically rather
		// than through GlobalGameObjects.
		RequestManager.OnRequestSent(request);
	}

	public void OnFailedToSendRequest(string moduleIdentifier, SocialGamingManager.Request request)
	{
		RequestManager.OnFailedToSendRequest(request);
	}

	public void OnRequestsReceived(string moduleIdentifier, List<SocialGamingManager.Request> requests)
	{
		RequestManager.OnRequestsReceived(requests);
	}
}
