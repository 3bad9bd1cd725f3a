// Stand-in for Facebook.Unity's AccessToken (Facebook SDK for Unity, not available here): the local player's token, set by
// FB.LogInWithReadPermissions and cleared by FB.LogOut.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = new List<string>(permissions);
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}
}
