/*
 * Connects to the platform's social service, activating Google Play Games on Android, and supplies
 * the ghost score a run should chase. Start begins a chain of callbacks. After sign-in, it fires
 * Authenticated, loads the friends-only all-time distance leaderboard, merges and reports the
 * furthest distance, and loads friends. The chain ends in FinishAuthentication. A refused sign-in
 * sets a flag so later attempts skip straight to the end. GetGhostData picks the target from the
 * player's own top score, friends' leaderboard scores or the inspector's bot list.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using WelmeVex.Data;
using WelmeVex.Helpers;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Application = UnityEngine.Application;
using Social = UnityEngine.Social;
using Time = UnityEngine.Time;

namespace WelmeVex.Components.Managers
{
	public class SocialManager : BaseComponent
	{
		/// <summary>
		/// Ghost deltas are target score minus current score. A candidate qualifies when the delta
		/// lies between the minimum and the maximum, and bot entries use the bot maximum.
		/// </summary>
		public int GhostMinScoreDelta;
		public int GhostMaxBotScoreDelta;
		public int GhostMaxScoreDelta;
		public List<GhostData> GhostData;

		protected ILeaderboard DistanceLeaderboard;
		/// <summary>
		/// MinValue means the first leaderboard load always passes the interval check.
		/// </summary>
		protected DateTime LeaderboardLoadedTime = DateTime.MinValue;
		
		public static SocialManager Instance { get; private set; }
		public GhostData CurrentGhostData { get; private set; }
		
		public bool Authenticated
		{
			get { return Social.localUser.authenticated; }
		}
		
		public string DistanceLeaderboardId
		{
			get
			{
				switch (Application.platform)
				{
				case RuntimePlatform.IPhonePlayer:
					return "WelmeVex.DistanceSailed";
				case RuntimePlatform.Android:
					return "YOUR_GOOGLE_PLAY_LEADERBOARD_ID";
				default:
					return "Leaderboard01";
				}
			}
		}
		
		public List<IAchievement> Achievements { get; private set; }
		
		private bool cancelledAuthentication;

		private bool initializing;
		private Coroutine SocialTimeoutCoroutine;

		protected override void Awake()
		{
			base.Awake();
			
			Instance = this;
			// Init runs in Awake, so the Android platform is active and the leaderboard exists
			// before Start authenticates.
			Init();
		}
		
		protected override void Start()
		{
			InitSocial();
		}
		
		private void Init()
		{
			SetPlatform();

			DistanceLeaderboard = Social.CreateLeaderboard();
			DistanceLeaderboard.timeScope = TimeScope.AllTime;
			DistanceLeaderboard.userScope = UserScope.FriendsOnly;
			DistanceLeaderboard.id = DistanceLeaderboardId;

			CurrentGhostData = new GhostData();
		}
		
		private void SetPlatform()
		{
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				PlayGamesPlatform.Activate();
				break;
			}
		}
		
		private void InitSocial()
		{
			initializing = true;
			
			Authenticate();
		}
		
		public void ShowLeaderboard()
		{
			if (Authenticated)
				Social.ShowLeaderboardUI();
		}
		
		public void ShowAchievements()
		{
			if (Authenticated)
				Social.ShowAchievementsUI();
		}
		
		private void UpdateLocalScore()
		{
			if (DistanceLeaderboard.localUserScore != null)
				LocalDataHelper.FurthestDistance = Math.Max((int)DistanceLeaderboard.localUserScore.value, LocalDataHelper.FurthestDistance);
		}
		
		#region Authenticating
		
		private void Authenticate()
		{
			// Debug builds other than the Windows editor skip sign-in entirely and go straight to
			// the finish step.
			if (Debug.isDebugBuild && Application.platform != RuntimePlatform.WindowsEditor)
			{
				FinishAuthentication();
			}
			else
			{
				// After one refusal, later calls in this session do not prompt again.
				if (cancelledAuthentication)
				{
					FinishAuthentication();
				}
				else if (Authenticated)
				{
					OnAuthenticate(true);
				}
				else
				{
					Social.localUser.Authenticate(OnAuthenticate);
				}
			}
		}

		private void OnAuthenticate(bool authenticated)
		{
			if (authenticated)
			{
				EventManager.Global.Fire(Events.Authenticated);
				LoadDistanceLeaderboard();
			}
			else
			{
				cancelledAuthentication = true;
				FinishAuthentication();
			}
		}

		private void LoadDistanceLeaderboard()
		{
			// Within the reload interval, the cached scores are reused by calling the handler
			// directly with true.
			if (DateTime.Now.Subtract(LeaderboardLoadedTime) > Constants.Social.LeaderboardReloadInterval)
			{
				LeaderboardLoadedTime = DateTime.Now;
				DistanceLeaderboard.LoadScores(OnDistanceScoresLoaded);
			}
			else
			{
				OnDistanceScoresLoaded(true);
			}
		}

		private void OnDistanceScoresLoaded(bool loaded)
		{
			// Runs whether or not loading succeeded; the loaded flag is ignored.
			UpdateLocalScore();
			ReportScore();
			
			LoadFriends();
		}
		
		public void ReportScore()
		{
			// Reports only when the stored distance beats this user's leaderboard score. The null
			// callback discards the result.
			if (Authenticated && DistanceLeaderboard != null && DistanceLeaderboard.localUserScore != null && LocalDataHelper.FurthestDistance > DistanceLeaderboard.localUserScore.value)
				Social.ReportScore(LocalDataHelper.FurthestDistance, DistanceLeaderboardId, null);
		}

		private void LoadFriends()
		{
			Social.localUser.LoadFriends(OnFriendsLoaded);
		}
		
		private void OnFriendsLoaded(bool loaded)
		{
			FinishAuthentication();
		}

		private void LoadAchievements()
		{
			if (Achievements == null)
			{
				Social.LoadAchievements(OnAchievementsLoaded);
			}
			else
			{
				OnAchievementsLoaded(null);
			}
		}

		private void OnAchievementsLoaded(IAchievement[] achievements)
		{
			if (achievements != null)
				Achievements = new List<IAchievement>(achievements);

			FinishAuthentication();
		}
		
		public GhostData GetGhostData(long score)
		{
			// Example with minimum 10 and maximum 50: top score 1000 and score 970 give delta 30,
			// so the player's own best becomes a candidate.
			long delta = LocalDataHelper.TopScore - score;
			bool isMe = delta >= GhostMinScoreDelta && delta <= GhostMaxScoreDelta;
			if (isMe)
			{
				CurrentGhostData.Score = LocalDataHelper.TopScore;
				CurrentGhostData.PlayerName = GetPlayerName(Social.localUser.id);
				CurrentGhostData.IsMe = true;
			}

			if (Authenticated && Social.localUser != null && Social.localUser.friends != null && DistanceLeaderboard.scores != null)
			{
				// Scores are scanned from the end. The first named entry in range wins over the
				// player's own best, and entries whose name lookup returns null are skipped.
				for (var i = (DistanceLeaderboard.scores.Length - 1); i >= 0; i--)
				{
					delta = DistanceLeaderboard.scores[i].value - score;
					string playerName = GetPlayerName(DistanceLeaderboard.scores[i].userID);
					if (delta >= GhostMinScoreDelta && delta <= GhostMaxScoreDelta && playerName != null)
					{
						// CurrentGhostData is one shared object overwritten on each call, so
						// callers holding it see later changes.
						CurrentGhostData.Score = DistanceLeaderboard.scores[i].value;
						CurrentGhostData.PlayerName = playerName;
						CurrentGhostData.IsMe = false;
						return CurrentGhostData;
					}
				}
			}

			if (isMe)
				return CurrentGhostData;
			
			// Bots are the fallback. The first one in range, in list order, is returned, and null
			// means no ghost.
			for (var i = 0; i < GhostData.Count; i++)
			{
				delta = GhostData[i].Score - score;
				if (delta >= GhostMinScoreDelta && delta <= GhostMaxBotScoreDelta)
					return GhostData[i];
			}

			return null;
		}
		
		public string GetPlayerName(string playerId)
		{
			// The local user maps to the localized Me label. Ids not found among the friends
			// return null.
			if (playerId == Social.localUser.id)
				return LocalizationManager.Instance.CurrentLocalization.Me;

			for (var i = 0; i < Social.localUser.friends.Length; i++)
			{
				if (Social.localUser.friends[i].id == playerId)
					return Social.localUser.friends[i].userName;
			}

			return null;
		}

		private void FinishAuthentication()
		{
			if (initializing)
			{
				initializing = false;
			}
		}
		
		#endregion
	}
}
