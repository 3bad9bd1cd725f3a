// Stand-in for the game's server (the maker's backend, not available here): a plain in-process server that answers
// each route the game sends through WebController, with the smallest well-formed answer its caller takes as success,
// made from the request and from what earlier requests stored (accounts, tokens, player data, scores). It keeps that
// state in a file in the game's data folder, as a server keeps it across restarts of the game. No address is
// contacted. Offline (MILLIONAIRE_OFFLINE=1) makes every request fail as with no network, so the error paths run.
// ClockAhead (MILLIONAIRE_SERVER_HOURS_AHEAD) runs the server's clock ahead of the machine's (seasons, timed boards).
// The routes are listed in Handle; an unknown route gets 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Velrilix.Library.Web
{
	public static partial class ServerStandIn
	{
		public static bool Offline { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_OFFLINE") == "1";

		private const string STATE_FILE = "server_stand_in.json";

		private class Account
		{
			public string Id;
			public Dictionary<string, string> Credentials = new Dictionary<string, string>();
			public string InventoryToken;
			public Dictionary<string, JObject> Items = new Dictionary<string, JObject>();
			// Revisions granted to the player (by an admin or an invite) that the client has not yet consumed.
			public JArray Revisions = new JArray();
		}

		private class State
		{
			public int LastUserNumber = 1000;
			public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
			public Dictionary<string, string> AccessTokens = new Dictionary<string, string>();
			public Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();
			public Dictionary<string, Board> Boards = new Dictionary<string, Board>();
			public Dictionary<string, Season> Seasons = new Dictionary<string, Season>();
			// Reference data depots (by depot reference) and question packs (with their questions) published on the
			// server beyond what the game ships: at first no depot, and the themed packs that the reference data names
			// (the Space Room's, in English and German: Resources/theme_space*.json).
			public JObject Depots = new JObject();
			public JArray Packs = new JArray(ThemedPack("theme_space"), ThemedPack("theme_space_de"));
		}

		// What one request brings: its route, parameters (JSON body or query string) and the account it comes from.
		private class Call
		{
			public VelrilixRequest Wire;
			public string Path;
			public bool IsGet;
			public JObject Body;
			public NameValueCollection Query;
			public Account Caller;
		}

		private static JObject ThemedPack(string reference)
		{
			return JObject.Parse(Resources.Load<TextAsset>(reference).text);
		}

		private static State state;
		private static string statePath;

		internal static void Handle(VelrilixRequest wire)
		{
			if (Offline)
			{
				wire.StatusCode = 0;
				wire.ResponseText = null;
				return;
			}

			LoadState();
			var call = Parse(wire);
			string path = call.Path;
			string[] parts = path.Trim('/').Split('/');
			string segment = parts.Length > 2 ? parts[2] : string.Empty;

			if (path.StartsWith("/hoth/login/")) Login(call, segment);
			else if (path.StartsWith("/hoth/link/")) Link(call, segment);
			else if (path.StartsWith("/hoth/unlink/")) Unlink(call, segment);
			else if (path == "/hoth/refresh") Refresh(call);
			else if (path.StartsWith("/hoth/api/") && path.EndsWith("/identityMapping")) IdentityMapping(call, segment);
			else if (path == "/factory/api/packs") PackList(call);
			else if (path.StartsWith("/factory/api/packs/")) Pack(call, parts[3]);
			else if (path == "/refds/depots/checksum") DepotsChecksum(call);
			else if (path == "/refds/depots") Reply(call, 200, Depots(call));
			else if (path == "/jingot/assignments/roll_all") Reply(call, 200, new JArray());
			else if (path == "/inventory/inventory/token") InventoryToken(call);
			else if (path == "/inventory/inventory/public") PublicInventory(call);
			else if (path == "/inventory/inventory") Inventory(call);
			else if (path == "/inventory/revisions") Revisions(call);
			else if (path == "/scoreboard/api/score") PostScore(call);
			else if (path == "/scoreboard/api/getscore") GetScores(call);
			else if (path == "/scoreboard/api/get_entities_score") GetEntitiesScores(call);
			else if (path == "/scoreboard/api/getresult") GetResults(call);
			else if (path == "/leagues/api/entity") SendLeagueEntity(call);
			else if (path == "/leagues/api/league") GetLeague(call);
			else if (path == "/leagues/api/entities") GetLeagueEntities(call);
			else if (path == "/scrub") Scrub(call);
			else if (path == "/support/tickets") Reply(call, 200, new JObject { { "ticket", NewToken() } });
			else
			{
				Debug.LogWarning("ServerStandIn: no route " + wire.Method + " " + path);
				Reply(call, 404, new JObject { { "error", "not_found" } });
			}

			if (!call.IsGet)
			{
				SaveState();
			}
		}

		private static Call Parse(VelrilixRequest wire)
		{
			Uri uri;
			if (!Uri.TryCreate(wire.Url, UriKind.Absolute, out uri))
			{
				uri = new Uri(new Uri("http://localhost/"), wire.Url);
			}
			var call = new Call { Wire = wire, Path = uri.AbsolutePath, IsGet = wire.Method == "GET" };

			call.Body = string.IsNullOrEmpty(wire.Body) ? new JObject() : JObject.Parse(wire.Body);
			call.Query = HttpUtility.ParseQueryString(uri.Query);

			// The caller: the account of the access token it carries, else of the user id it names.
			string userId = null;
			string authorization;
			if (wire.Headers.TryGetValue("Authorization", out authorization) && authorization.StartsWith("Bearer "))
			{
				state.AccessTokens.TryGetValue(authorization.Substring("Bearer ".Length), out userId);
			}
			if (userId == null)
			{
				wire.Headers.TryGetValue("X-User-Id", out userId);
			}
			if (userId != null)
			{
				state.Accounts.TryGetValue(userId, out call.Caller);
			}
			return call;
		}

		private static void Reply(Call call, int status, JToken body)
		{
			call.Wire.StatusCode = status;
			call.Wire.ResponseText = body.ToString(Formatting.None);
			call.Wire.ResponseHeaders["STATUS"] = status.ToString();
		}

		// Routes that act for a signed-in player answer 401 to a request from nobody.
		private static bool RequireCaller(Call call)
		{
			if (call.Caller != null)
			{
				return true;
			}
			Reply(call, 401, new JObject { { "error", "unauthorized" } });
			return false;
		}

		// How far the server's clock runs ahead of this machine's (MILLIONAIRE_SERVER_HOURS_AHEAD), e.g. into the next league season.
		public static TimeSpan ClockAhead { get; set; } = TimeSpan.FromHours(double.Parse(Environment.GetEnvironmentVariable("MILLIONAIRE_SERVER_HOURS_AHEAD") ?? "0", System.Globalization.CultureInfo.InvariantCulture));

		private static DateTimeOffset Now
		{
			get { return DateTimeOffset.UtcNow + ClockAhead; }
		}

		private static long NowSeconds
		{
			get { return Now.ToUnixTimeSeconds(); }
		}

		private static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		// The file is the server's memory: read for each request, so a new or emptied data folder is a new server.
		private static void LoadState()
		{
			statePath = Path.Combine(Application.persistentDataPath, STATE_FILE);
			state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
		}

		private static void SaveState()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(statePath));
			File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
		}
	}
}
