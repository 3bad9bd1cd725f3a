// Stand-in for the game's server, data part: reference data, A/B tests, question packs and the player's data.
//
//   GET  /factory/api/packs -> 200 [{reference, url, locale, id, active_version, global}]: the packs the server holds
//        (at first the themed packs the reference data names), each downloadable at its url:
//   GET  /factory/api/packs/<reference> -> 200 {reference, locale, id, active_version, global, categories}; 404 unknown.
//   POST /refds/depots {depots, alt_value_criteria} -> 200 {depot: {entities}}: those of the asked depots that the
//        server holds; {} (no update) while it holds none beyond what the game ships.
//   POST /refds/depots/checksum {depots, alt_value_criteria} -> 200 {"checksum"}: the SHA-1 of what /refds/depots
//        would answer, so the client fetches again only when that changes.
//   POST /jingot/assignments/roll_all {filter_criteria} -> 200 []: no A/B tests run on the server.
//   GET  /inventory/inventory/token -> 200 {"token"}: the token of the player's last stored sync (null at first);
//   POST /inventory/inventory/token -> 200 {"token"}: a new sync token, stored.
//   GET  /inventory/inventory -> 200 {"token", "items"}: every entry stored, each with its "reference" ("model:ref").
//   POST /inventory/inventory {updates, token, revision_ids} -> 200 {"token"}: each update replaces the entry of
//        its key; 409 when the token is not the stored one (another device synced since).
//   GET  /inventory/inventory/public {userId} -> 200 {"items"} of that player; 404 for an unknown player.
//   GET  /inventory/revisions -> 200 {"token", "revisions"}: the revisions granted to the player and not yet consumed
//        (none unless granted); an inventory update consumes those named in its "revision_ids".
//   POST /scrub {game_id, user_id} -> 200 {}: forgets the player's social credentials (all but the guest one).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velrilix.Library.Web
{
	public static partial class ServerStandIn
	{
		private static JObject Depots(Call call)
		{
			var depots = new JObject();
			foreach (JToken name in call.Body["depots"] as JArray ?? new JArray())
			{
				JToken depot;
				if (state.Depots.TryGetValue((string)name, out depot))
				{
					depots[(string)name] = depot.DeepClone();
				}
			}
			return depots;
		}

		private static void PackList(Call call)
		{
			var list = new JArray();
			foreach (JObject pack in state.Packs)
			{
				var description = (JObject)pack.DeepClone();
				description.Remove("categories");
				description["url"] = "/factory/api/packs/" + Uri.EscapeDataString((string)pack["reference"]);
				list.Add(description);
			}
			Reply(call, 200, list);
		}

		private static void Pack(Call call, string reference)
		{
			var pack = state.Packs.FirstOrDefault(held => (string)held["reference"] == Uri.UnescapeDataString(reference));
			if (pack == null)
			{
				Reply(call, 404, new JObject { { "error", "not_found" } });
				return;
			}
			Reply(call, 200, pack);
		}

		private static void DepotsChecksum(Call call)
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Depots(call).ToString(Formatting.None)));
			Reply(call, 200, new JObject { { "checksum", Convert.ToHexStringLower(hash) } });
		}

		private static void InventoryToken(Call call)
		{
			if (!RequireCaller(call))
			{
				return;
			}
			if (!call.IsGet)
			{
				call.Caller.InventoryToken = NewToken();
			}
			Reply(call, 200, new JObject { { "token", call.Caller.InventoryToken } });
		}

		private static void Inventory(Call call)
		{
			if (!RequireCaller(call))
			{
				return;
			}
			var account = call.Caller;
			if (call.IsGet)
			{
				Reply(call, 200, new JObject { { "token", account.InventoryToken }, { "items", ItemsOf(account) } });
				return;
			}
			if ((string)call.Body["token"] != account.InventoryToken)
			{
				Reply(call, 409, new JObject { { "error", "token_mismatch" } });
				return;
			}
			var updates = call.Body["updates"] as JObject ?? new JObject();
			foreach (var update in updates.Properties())
			{
				account.Items[update.Name] = update.Value as JObject ?? new JObject();
			}
			var consumed = (call.Body["revision_ids"] as JArray ?? new JArray()).Select(id => (string)id).ToList();
			foreach (var revision in account.Revisions.Where(revision => consumed.Contains((string)revision["id"])).ToList())
			{
				revision.Remove();
			}
			Reply(call, 200, new JObject { { "token", account.InventoryToken } });
		}

		private static void PublicInventory(Call call)
		{
			Account account;
			string userId = (string)call.Body["userId"];
			if (userId == null || !state.Accounts.TryGetValue(userId, out account))
			{
				Reply(call, 404, new JObject { { "error", "unknown_user" } });
				return;
			}
			Reply(call, 200, new JObject { { "token", null }, { "items", ItemsOf(account) } });
		}

		private static void Revisions(Call call)
		{
			if (!RequireCaller(call))
			{
				return;
			}
			Reply(call, 200, new JObject { { "token", call.Caller.InventoryToken }, { "revisions", call.Caller.Revisions } });
		}

		private static void Scrub(Call call)
		{
			Account account;
			string userId = (string)call.Body["user_id"];
			if (userId == null || !state.Accounts.TryGetValue(userId, out account))
			{
				Reply(call, 404, new JObject { { "error", "unknown_user" } });
				return;
			}
			foreach (string provider in account.Credentials.Keys.Where(provider => provider != "guest").ToList())
			{
				if (account.Credentials.Count > 1)
				{
					account.Credentials.Remove(provider);
				}
			}
			Reply(call, 200, new JObject());
		}

		private static JArray ItemsOf(Account account)
		{
			var items = new JArray();
			foreach (var item in account.Items)
			{
				var entry = (JObject)item.Value.DeepClone();
				entry["reference"] = item.Key;
				items.Add(entry);
			}
			return items;
		}
	}
}
