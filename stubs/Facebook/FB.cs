// Stand-in for Facebook.Unity's FB and HttpMethod (Facebook SDK for Unity, not available here): a plain sign-in of a local player.
// Logging in grants the asked read permissions to the local player (id and name from MILLIONAIRE_PLAYER_ID / MILLIONAIRE_PLAYER_NAME),
// or answers cancelled when MILLIONAIRE_SIGNIN=cancel. FB.API answers Graph requests from the local player's data, in the Graph's
// shapes: /me and /<id> with the asked fields (id, name, first_name, last_name; no email is known), /<id>/picture a blank texture,
// /me/friends the local player's friends (none unless MILLIONAIRE_FB_FRIENDS lists them as "id:Name,id:Name"), whom /<id> and
// /<id>/picture answer too; an unknown id or a request without a token gets the Graph's 400 error. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Facebook.MiniJSON;
using UnityEngine;
using Velrilix.Core;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public delegate void InitDelegate();

	public static class FB
	{
		// Settings of the stand-in (tests set them directly).
		public static string LocalPlayerId { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_PLAYER_ID") ?? "100000000000001";
		public static string LocalPlayerName { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_PLAYER_NAME") ?? "Local Player";
		public static bool SignInCancelled { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_SIGNIN") == "cancel";
		// The local player's friends on Facebook: their ids and names.
		public static Dictionary<string, string> Friends { get; set; } = ParseFriends(Environment.GetEnvironmentVariable("MILLIONAIRE_FB_FRIENDS"));

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null)
		{
			// the SDK finishes starting on a later frame, as its native part answers
			LaterFrame.Run(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
					onInitComplete();
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var result = new Result();
			if (SignInCancelled)
			{
				result.Cancelled = true;
				result.RawResult = Json.Serialize(new Dictionary<string, object> { { "cancelled", true } });
			}
			else
			{
				var token = new AccessToken(Guid.NewGuid().ToString("N"), LocalPlayerId, permissions ?? new string[0]);
				AccessToken.CurrentAccessToken = token;
				result.RawResult = Json.Serialize(new Dictionary<string, object> { { "user_id", token.UserId }, { "access_token", token.TokenString }, { "granted_permissions", string.Join(",", token.Permissions) } });
			}
			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Result result = Answer(query, formData ?? new Dictionary<string, string>());
			if (callback != null)
				callback(result);
		}

		static Result Answer(string query, IDictionary<string, string> formData)
		{
			string[] pathAndQuery = query.TrimStart('/').Split(new[] { '?' }, 2);
			var parameters = new Dictionary<string, string>(formData);
			NameValueCollection pairs = HttpUtility.ParseQueryString(pathAndQuery.Length > 1 ? pathAndQuery[1] : "");
			foreach (string key in pairs)
				parameters[key] = pairs[key];
			string fields = parameters.GetValueOrDefault("fields", "id,name");
			string[] path = pathAndQuery[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			bool appToken = parameters.ContainsKey("access_token");
			if (path.Length == 0)
				return Failure("Unsupported get request.");
			if (!IsLoggedIn && !(appToken && path[0] != "me"))
				return Failure("An active access token must be used to query information about the current user.");
			string id = path[0] == "me" ? LocalPlayerId : path[0];
			if (id != LocalPlayerId && !Friends.ContainsKey(id))
				return Failure("Unsupported get request. Object with ID '" + id + "' does not exist, cannot be loaded due to missing permissions, or does not support this operation.");
			if (path.Length == 1)
				return Success(Fields(id, fields));
			if (path.Length == 2 && path[1] == "picture")
			{
				int width, height;
				if (!int.TryParse(parameters.GetValueOrDefault("width"), out width))
					width = 50;
				if (!int.TryParse(parameters.GetValueOrDefault("height"), out height))
					height = width;
				return new Result { RawResult = "", Texture = new Texture2D(width, height) };
			}
			if (path.Length == 2 && path[1] == "friends" && id == LocalPlayerId)
			{
				var friends = Friends.Keys.Select(friend => (object)Fields(friend, fields)).ToList();
				return Success(new Dictionary<string, object> { { "data", friends }, { "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } });
			}
			return Failure("Unknown path components: /" + string.Join("/", path.Skip(1)));
		}

		static Dictionary<string, string> ParseFriends(string list)
		{
			var friends = new Dictionary<string, string>();
			foreach (string friend in (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] idAndName = friend.Split(new[] { ':' }, 2);
				friends[idAndName[0].Trim()] = idAndName.Length > 1 ? idAndName[1].Trim() : idAndName[0].Trim();
			}
			return friends;
		}

		static Dictionary<string, object> Fields(string id, string fields)
		{
			string name = (id == LocalPlayerId ? LocalPlayerName : Friends[id]).Trim();
			int space = name.IndexOf(' ');
			var known = new Dictionary<string, object>
			{
				{ "id", id },
				{ "name", name },
				{ "first_name", space < 0 ? name : name.Substring(0, space) },
				{ "last_name", space < 0 ? "" : name.Substring(space + 1).Trim() }
			};
			var answer = new Dictionary<string, object>();
			foreach (string field in fields.Split(',').Select(f => f.Trim()))
				if (known.ContainsKey(field))
					answer[field] = known[field];
			if (!answer.ContainsKey("id"))
				answer["id"] = id;	// the Graph always gives the id
			return answer;
		}

		static Result Success(Dictionary<string, object> body)
		{
			return new Result { RawResult = Json.Serialize(body) };
		}

		static Result Failure(string message)
		{
			var body = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", 100 } } } };
			return new Result { Error = "400 Bad Request: " + message, RawResult = Json.Serialize(body) };
		}
	}
}
