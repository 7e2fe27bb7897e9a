// Stand-in for the Google Play Games plugin's PlayGamesPlatform (the platform behind UnityEngine.Social once
// activated): never signed in; sign-in, score, progress and increment calls report failure to their callbacks.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = instance;
			return instance;
		}

		public ILocalUser localUser
		{
			get { return this; }
		}

		public string userName
		{
			get { return string.Empty; }
		}

		public string id
		{
			get { return string.Empty; }
		}

		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> callback)
		{
			Answer(callback);
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			Answer(callback);
		}

		public void SignOut()
		{
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Answer(callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Answer(callback);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Answer(callback);
		}

		// Not signed in: no achievements.
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
		}

		/// <summary>
		/// Every sign-in and every score, progress or increment report answers false at once. The
		/// real plugin contacts Google Play Games and answers with the outcome.
		/// </summary>
		private static void Answer(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
