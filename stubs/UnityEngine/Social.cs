// Stand-in for UnityEngine's Social API (the native games platform: Game Center / Google Play Games, not available here):
// a plain sign-in of a local player, id and name from MILLIONAIRE_PLAYER_ID / MILLIONAIRE_PLAYER_NAME, or cancelled
// when MILLIONAIRE_SIGNIN=cancel. Reported scores are kept in memory; no leaderboard UI is shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static string LocalPlayerId { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_PLAYER_ID") ?? "G:100000000000001";
		public static string LocalPlayerName { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_PLAYER_NAME") ?? "Local Player";
		public static bool SignInCancelled { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_SIGNIN") == "cancel";
		public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();

		static readonly LocalUser user = new LocalUser();
		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				ReportedScores[board] = score;
			if (callback != null) callback(ok);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social: leaderboard UI requested (none here)");
		}

		internal static void Reset()
		{
			user.authenticated = false;
			ReportedScores.Clear();
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string id { get { return authenticated ? LocalPlayerId : "0"; } }
			public string userName { get { return authenticated ? LocalPlayerName : ""; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = !SignInCancelled;
				if (callback != null) callback(authenticated);
			}
		}
	}
}
