// Stand-in for the game's server, sign-in part (/hoth): accounts made and found by a provider's credential, the
// tokens issued to them, linking and unlinking credentials, and the mapping of a social service's ids to accounts.
//
// Replies (the JSON the client's auth response classes read):
//   POST /hoth/login/<provider>  -> 200 {"id", "access_token", "refresh_token", "issued_at", "expires_at",
//        "refresh_expires_at", "server_time", "credential", "credentials"}: the account that holds the credential,
//        made on first sign-in. Times are seconds since the epoch, "server_time" milliseconds.
//        The credential is the parameter "<provider>_id" (400 without it).
//   POST /hoth/link/<provider>   -> 200 {"credential", "credentials"}; 409 {"error"} if another account holds it.
//   POST /hoth/unlink/<provider> -> 200 {"credentials"}; 404 if not linked, 409 if it is the account's last one.
//   POST /hoth/refresh {refresh_token} -> 200 like login with a new access token; 401 for an unknown refresh token.
//   GET  /hoth/api/<service>/identityMapping?<service>Ids=a&<service>Ids=b -> 200 {"mappings": {serviceId: userId}}.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Velrilix.Library.Web
{
	public static partial class ServerStandIn
	{
		private const long ACCESS_TOKEN_SECONDS = 60 * 60;
		private const long REFRESH_TOKEN_SECONDS = 30 * 24 * 60 * 60;

		private static void Login(Call call, string provider)
		{
			string credential = CredentialOf(call, provider);
			if (credential == null)
			{
				Reply(call, 400, new JObject { { "error", "missing_credential" } });
				return;
			}

			var account = AccountWith(provider, credential);
			if (account == null)
			{
				state.LastUserNumber++;
				account = new Account { Id = state.LastUserNumber.ToString() };
				account.Credentials[provider] = credential;
				state.Accounts[account.Id] = account;
			}

			string refreshToken = NewToken();
			state.RefreshTokens[refreshToken] = account.Id;
			var reply = IssueAccessToken(account, refreshToken);
			reply["credential"] = credential;
			Reply(call, 200, reply);
		}

		private static void Refresh(Call call)
		{
			string refreshToken = (string)call.Body["refresh_token"];
			string userId;
			if (refreshToken == null || !state.RefreshTokens.TryGetValue(refreshToken, out userId))
			{
				Reply(call, 401, new JObject { { "error", "invalid_refresh_token" } });
				return;
			}
			Reply(call, 200, IssueAccessToken(state.Accounts[userId], refreshToken));
		}

		private static void Link(Call call, string provider)
		{
			if (!RequireCaller(call))
			{
				return;
			}
			string credential = CredentialOf(call, provider);
			if (credential == null)
			{
				Reply(call, 400, new JObject { { "error", "missing_credential" } });
				return;
			}
			var holder = AccountWith(provider, credential);
			if (holder != null && holder != call.Caller)
			{
				Reply(call, 409, new JObject { { "error", "credential_linked_to_another_account" } });
				return;
			}
			call.Caller.Credentials[provider] = credential;
			Reply(call, 200, new JObject { { "credential", credential }, { "credentials", JObject.FromObject(call.Caller.Credentials) } });
		}

		private static void Unlink(Call call, string provider)
		{
			if (!RequireCaller(call))
			{
				return;
			}
			if (!call.Caller.Credentials.ContainsKey(provider))
			{
				Reply(call, 404, new JObject { { "error", "not_linked" } });
				return;
			}
			if (call.Caller.Credentials.Count == 1)
			{
				Reply(call, 409, new JObject { { "error", "last_credential" } });
				return;
			}
			call.Caller.Credentials.Remove(provider);
			Reply(call, 200, new JObject { { "credentials", JObject.FromObject(call.Caller.Credentials) } });
		}

		private static void IdentityMapping(Call call, string service)
		{
			var mappings = new JObject();
			foreach (string serviceId in call.Query.GetValues(service + "Ids") ?? new string[0])
			{
				var account = AccountWith(service, serviceId);
				if (account != null)
				{
					mappings[serviceId] = account.Id;
				}
			}
			Reply(call, 200, new JObject { { "mappings", mappings } });
		}

		private static JObject IssueAccessToken(Account account, string refreshToken)
		{
			string accessToken = NewToken();
			state.AccessTokens[accessToken] = account.Id;
			long now = NowSeconds;
			return new JObject
			{
				{ "id", account.Id },
				{ "access_token", accessToken },
				{ "refresh_token", refreshToken },
				{ "issued_at", now },
				{ "expires_at", now + ACCESS_TOKEN_SECONDS },
				{ "refresh_expires_at", now + REFRESH_TOKEN_SECONDS },
				{ "server_time", Now.ToUnixTimeMilliseconds() },
				{ "credentials", JObject.FromObject(account.Credentials) }
			};
		}

		// The credential a provider's sign-in carries: its parameter "<provider>_id" ("guest_id", "facebook_id"...).
		private static string CredentialOf(Call call, string provider)
		{
			string credential = (string)call.Body[provider + "_id"];
			return string.IsNullOrEmpty(credential) ? null : credential;
		}

		private static Account AccountWith(string provider, string credential)
		{
			return state.Accounts.Values.FirstOrDefault(account => account.Credentials.TryGetValue(provider, out var held) && held == credential);
		}
	}
}
