// Stand-in for UnityEngine's Social API (the native games platform: Game Center / Google Play Games, not available here):
// a plain sign-in of a local player, id and name from MILLIONAIRE_PLAYER_ID / MILLIONAIRE_PLAYER_NAME, or cancelled
// when MILLIONAIRE_SIGNIN=cancel. A reported score is accepted when signed in, and kept nowhere; no leaderboard UI is shown.
using System;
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

		static readonly LocalUser user = new LocalUser();
		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(user.authenticated);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social: leaderboard UI requested (none here)");
		}

		internal static void Reset()
		{
			user.authenticated = false;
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
