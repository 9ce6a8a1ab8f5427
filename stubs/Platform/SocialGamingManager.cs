// Stand-in for the studio's platform kit (social gaming: sign-in, achievements, leaderboards, quests, gift requests), kept in memory; nobody is signed in unless a test signs a local player in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace galrerel
{
	public class SocialGamingManager : miberen.AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>
	{
		public enum LeaderboardContext
		{
			GLOBAL
		}

		public enum LeaderboardTimescope
		{
			COMPLETE
		}

		public enum RequestType
		{
			GIFT,
			WISH
		}

		public class PlayerProfile
		{
			public PlayerProfile(string playerIdentifier, string playerName)
			{
				PlayerIdentifier = playerIdentifier;
				PlayerName = playerName;
			}

			public string PlayerIdentifier { get; private set; }
			public string PlayerName { get; private set; }
		}

		public class Achievement
		{
			public Achievement(string achievementIdentifier, int progress, int steps)
			{
				AchievementIdentifier = achievementIdentifier;
				Progress = progress;
				Steps = steps;
			}

			public string AchievementIdentifier { get; private set; }
			public int Progress { get; private set; }
			public int Steps { get; private set; }

			public bool IsUnlocked
			{
				get { return Progress >= Steps; }
			}
		}

		public class Quest
		{
			public string QuestIdentifier { get; set; }
			/// <summary>The reward as the game packs it (a ResourcePackage's bytes).</summary>
			public byte[] RewardData { get; set; }
		}

		public class Request
		{
			public string RequestIdentifier { get; set; }
			public RequestType Type { get; set; }
			public PlayerProfile Sender { get; set; }
			/// <summary>Names of the players the request goes to.</summary>
			public List<string> Recipients { get; set; }
			public byte[] Data { get; set; }
		}

		public interface Delegate
		{
			void OnLogin(string moduleIdentifier);
			void OnLoginFailed(string moduleIdentifier);
			void OnLogout(string moduleIdentifier);
			void OnAchievementsReceived(string moduleIdentifier, List<Achievement> achievements);
			void OnFailedToReceiveAchievements(string moduleIdentifier);
			void OnAchievementSubmitted(string moduleIdentifier, string achievementIdentifier);
			void OnAchievementUnlocked(string moduleIdentifier, string achievementIdentifier);
			void OnFailedToSubmitAchievement(string moduleIdentifier, string achievementIdentifier);
			void OnRequestSent(string moduleIdentifier, Request request);
			void OnFailedToSendRequest(string moduleIdentifier, Request request);
			void OnRequestsReceived(string moduleIdentifier, List<Request> requests);
		}

		private const string kModule = "DefaultModule";

		// The player a test signed in on this device; Login reaches no one else.
		private PlayerProfile mLocalPlayer;
		private PlayerProfile mActivePlayer;
		// Per player identifier: achievements by identifier, best scores by leaderboard.
		private readonly Dictionary<string, Dictionary<string, Achievement>> mAchievements = new Dictionary<string, Dictionary<string, Achievement>>();
		private readonly Dictionary<string, Dictionary<string, long>> mScores = new Dictionary<string, Dictionary<string, long>>();
		private readonly List<Request> mRequests = new List<Request>();

		/// <summary>
		/// Test entry: signs a local player in, as if the player had accepted the sign-in dialog.
		/// </summary>
		public PlayerProfile SignInLocalPlayer(string playerIdentifier, string playerName)
		{
			mLocalPlayer = new PlayerProfile(playerIdentifier, playerName);
			mActivePlayer = mLocalPlayer;
			Answer(d => d.OnLogin(kModule));
			return mActivePlayer;
		}

		/// <summary>
		/// Signs in silently when a player is already known on this device.
		/// </summary>
		public override void Init()
		{
			base.Init();
			if (mActivePlayer != null)
			{
				Answer(d => d.OnLogin(kModule));
			}
		}

		public PlayerProfile GetActivePlayer(string moduleIdentifier = null)
		{
			return mActivePlayer;
		}

		public void Login(string moduleIdentifier)
		{
			mActivePlayer = mLocalPlayer;
			if (mActivePlayer != null)
			{
				Answer(d => d.OnLogin(kModule));
			}
			else
			{
				Answer(d => d.OnLoginFailed(kModule));
			}
		}

		public void RequestAchievements(string moduleIdentifier)
		{
			if (mActivePlayer == null)
			{
				Answer(d => d.OnFailedToReceiveAchievements(moduleIdentifier));
				return;
			}
			List<Achievement> achievements = new List<Achievement>(PlayerAchievements().Values);
			Answer(d => d.OnAchievementsReceived(moduleIdentifier, achievements));
		}

		/// <summary>
		/// Keeps the highest progress reported for the signed-in player; reaching the steps unlocks it.
		/// </summary>
		public void SetAchievementProgress(string achievementIdentifier, int progress, int steps, bool showNotification, string moduleIdentifier)
		{
			if (mActivePlayer == null)
			{
				Answer(d => d.OnFailedToSubmitAchievement(moduleIdentifier, achievementIdentifier));
				return;
			}
			Dictionary<string, Achievement> achievements = PlayerAchievements();
			Achievement old;
			achievements.TryGetValue(achievementIdentifier, out old);
			bool wasUnlocked = old != null && old.IsUnlocked;
			int kept = (old != null) ? Math.Max(old.Progress, progress) : progress;
			Achievement current = new Achievement(achievementIdentifier, kept, steps);
			achievements[achievementIdentifier] = current;

			Answer(d => d.OnAchievementSubmitted(moduleIdentifier, achievementIdentifier));
			if (current.IsUnlocked && !wasUnlocked)
			{
				Answer(d => d.OnAchievementUnlocked(moduleIdentifier, achievementIdentifier));
			}
		}

		public void ShowAchievements(string moduleIdentifier)
		{
			Debug.Log("SocialGamingManager: achievements of " + PlayerName() + ": " + (mActivePlayer != null ? PlayerAchievements().Count : 0));
		}

		/// <summary>
		/// Keeps the signed-in player's best score per leaderboard.
		/// </summary>
		public void SendScore(string leaderboardIdentifier, long score)
		{
			if (mActivePlayer == null)
			{
				return;
			}
			Dictionary<string, long> scores;
			if (!mScores.TryGetValue(mActivePlayer.PlayerIdentifier, out scores))
			{
				scores = new Dictionary<string, long>();
				mScores[mActivePlayer.PlayerIdentifier] = scores;
			}
			long best;
			if (!scores.TryGetValue(leaderboardIdentifier, out best) || score > best)
			{
				scores[leaderboardIdentifier] = score;
			}
		}

		/// <summary>
		/// The signed-in player's best score on a leaderboard, or -1 when there is none.
		/// </summary>
		public long GetScore(string leaderboardIdentifier)
		{
			Dictionary<string, long> scores;
			long best;
			if (mActivePlayer != null && mScores.TryGetValue(mActivePlayer.PlayerIdentifier, out scores) && scores.TryGetValue(leaderboardIdentifier, out best))
			{
				return best;
			}
			return -1;
		}

		public void ShowLeaderboard(string leaderboardIdentifier, LeaderboardContext context, LeaderboardTimescope timescope)
		{
			Debug.Log("SocialGamingManager: leaderboard " + leaderboardIdentifier + " (" + context + ", " + timescope + "), best of " + PlayerName() + ": " + GetScore(leaderboardIdentifier));
		}

		public void ShowQuests(string moduleIdentifier)
		{
			Debug.Log("SocialGamingManager: no quest list to show for " + PlayerName());
		}

		public void ShowQuest(string questIdentifier, string moduleIdentifier)
		{
			Debug.Log("SocialGamingManager: no quest page to show for " + questIdentifier);
		}

		/// <summary>
		/// Sends a gift or wish from the signed-in player; it is kept until accepted or dismissed.
		/// </summary>
		public Request SendRequest(RequestType type, byte[] data, List<string> recipients, string moduleIdentifier = null)
		{
			Request request = new Request
			{
				RequestIdentifier = Guid.NewGuid().ToString(),
				Type = type,
				Sender = mActivePlayer,
				Recipients = new List<string>(recipients),
				Data = data
			};
			if (mActivePlayer == null)
			{
				Answer(d => d.OnFailedToSendRequest(kModule, request));
				return request;
			}
			mRequests.Add(request);
			Answer(d => d.OnRequestSent(kModule, request));
			return request;
		}

		/// <summary>
		/// Answers with the open requests that the signed-in player sent or received.
		/// </summary>
		public void LoadRequests(string moduleIdentifier)
		{
			List<Request> requests = new List<Request>();
			if (mActivePlayer != null)
			{
				for (int i = 0; i < mRequests.Count; i++)
				{
					Request request = mRequests[i];
					if (request.Sender == mActivePlayer || request.Recipients.Contains(mActivePlayer.PlayerName))
					{
						requests.Add(request);
					}
				}
			}
			Answer(d => d.OnRequestsReceived(moduleIdentifier, requests));
		}

		/// <summary>
		/// Accepting or dismissing closes the request; false when it was not open.
		/// </summary>
		public bool AcceptRequest(Request request)
		{
			return mRequests.RemoveAll(r => r.RequestIdentifier == request.RequestIdentifier) > 0;
		}

		public bool DismissRequest(Request request)
		{
			return mRequests.RemoveAll(r => r.RequestIdentifier == request.RequestIdentifier) > 0;
		}

		private Dictionary<string, Achievement> PlayerAchievements()
		{
			Dictionary<string, Achievement> achievements;
			if (!mAchievements.TryGetValue(mActivePlayer.PlayerIdentifier, out achievements))
			{
				achievements = new Dictionary<string, Achievement>();
				mAchievements[mActivePlayer.PlayerIdentifier] = achievements;
			}
			return achievements;
		}

		private string PlayerName()
		{
			return mActivePlayer != null ? mActivePlayer.PlayerName : "nobody (not signed in)";
		}
	}
}
