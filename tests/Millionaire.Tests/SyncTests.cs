/*
 * Checks how player data syncs with the server across app pauses, restarts and the server's own
 * copy of the account, which DataTests.Server reads and DataTests.OnServer edits. Pausing the app
 * starts an upload. Background pauses and resumes, with 10 frames after each, so the changes made
 * so far go up. Play.ToLobby(false) restarts on the same data and picks up what the server holds,
 * including its InventoryToken and queued revisions.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The player's data kept on the server: uploads, another device's data, revisions granted by the server.
public class SyncTests
{
	// The player's account as the server keeps it.
	internal static JObject ServerAccount()
	{
		return (JObject)DataTests.Server()["Accounts"][AuthenticationStore.UserId];
	}

	static void Background()
	{
		Engine.ApplicationPause(true);
		Play.Frames(10);
		Engine.ApplicationPause(false);
		Play.Frames(10);
	}

	[Fact]
	public void GoingToTheBackgroundUploadsThePlayersChanges()
	{
		Play.ToLobby();
		// A first start leaves dirty data for the upload to send; the count falls to 0 once the
		// upload is done.
		Assert.True(PlayerData.GetDirtyCount() > 0);

		Engine.ApplicationPause(true);
		Play.Until(() => PlayerData.GetDirtyCount() == 0, 5, "the upload");

		// After the upload the server holds the first start's 1000 coins.
		Assert.Equal(1000, (int)ServerAccount()["Items"]["player_item:soft_currency"]["quantity"]);
	}

	[Fact]
	public void AChangeMadeWhileTheUploadIsOnItsWayGoesUpWithTheNextOne()
	{
		Play.ToLobby();
		Background();
		Engine.ApplicationPause(true);
		// The 5 gems are granted while a pause's upload is on its way, so they miss it: the server
		// still shows 25 and reaches 30 only on the next pause.
		Millionaire.Instance.User.UnsafeGrant("hard_currency", new TransactionData("test", "test"), 5);
		Play.Frames(10);
		Engine.ApplicationPause(false);
		Play.Frames(10);
		Assert.Equal(25, (int)ServerAccount()["Items"]["player_item:hard_currency"]["quantity"]);

		Engine.ApplicationPause(true);
		Play.Until(() => (int)ServerAccount()["Items"]["player_item:hard_currency"]["quantity"] == 30, 5, "the next upload");
	}

	[Fact]
	public void AtStartTheDataAnotherDeviceSyncedReplacesTheLocalData()
	{
		Play.ToLobby();
		Background();
		DataTests.OnServer(server =>
		{
			var account = server["Accounts"][AuthenticationStore.UserId];
			// Only the quantity changes, not InventoryToken, so the restart keeps the local 1000
			// coins; after the token also changes, the server's 5000 replaces them.
			account["Items"]["player_item:soft_currency"]["quantity"] = 4321;
		});
		Play.ToLobby(false);
		Assert.Equal(1000, Millionaire.Instance.User.ItemCount("soft_currency"));

		DataTests.OnServer(server =>
		{
			var account = server["Accounts"][AuthenticationStore.UserId];
			account["Items"]["player_item:soft_currency"]["quantity"] = 5000;
			account["InventoryToken"] = "synced-on-another-device";
		});
		Play.ToLobby(false);

		Assert.Equal(5000, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void AnItemGrantFromTheServerArrivesInTheMailboxAndIsConsumed()
	{
		Play.ToLobby();
		// Reason 1 with a bare item reference becomes an admin-grant mailbox message rather than a
		// direct change to the item.
		DataTests.OnServer(server => ((JArray)server["Accounts"][AuthenticationStore.UserId]["Revisions"]).Add(
			new JObject { { "id", "grant-1" }, { "item_reference", "hard_currency" }, { "attribute", "quantity" }, { "value", 10 }, { "reason", 1 } }));

		Background();
		Play.Until(() => MailboxMessageStore.All().Any(m => m.MessageType == Model.MailboxMessage.ADMIN_GRANT), 5, "the mailbox message");
		var message = MailboxMessageStore.All().Single(m => m.MessageType == Model.MailboxMessage.ADMIN_GRANT);
		Assert.Equal("hard_currency", message.ItemReference);
		Assert.Equal(10, message.Quantity);

		Background();
		// The upload after the message consumes the revision on the server, so the restart that
		// follows adds no second message.
		Play.Until(() => !ServerAccount()["Revisions"].Any(), 5, "the revision consumed");
		Play.ToLobby(false);
		Assert.Single(MailboxMessageStore.All(), m => m.MessageType == Model.MailboxMessage.ADMIN_GRANT);
	}

	[Fact]
	public void AStoredDataChangeFromTheServerIsAppliedAtStart()
	{
		Play.ToLobby();
		// Reason 3 names the stored item and sets its quantity: the result is 250, not 25 + 250,
		// so the value replaces the count.
		DataTests.OnServer(server => ((JArray)server["Accounts"][AuthenticationStore.UserId]["Revisions"]).Add(
			new JObject { { "id", "mod-1" }, { "item_reference", "player_item:hard_currency" }, { "attribute", "quantity" }, { "value", 250 }, { "reason", 3 } }));

		Play.ToLobby(false);

		Assert.Equal(250, Millionaire.Instance.User.ItemCount("hard_currency"));
	}

	[Fact]
	public void AStoredDataChangeWithoutAnItemIsSkippedAndTheNextOneStillApplied()
	{
		Play.ToLobby();
		DataTests.OnServer(server =>
		{
			var revisions = (JArray)server["Accounts"][AuthenticationStore.UserId]["Revisions"];
			revisions.Add(new JObject { { "id", "mod-x" }, { "attribute", "quantity" }, { "value", 250 }, { "reason", 3 } });
			revisions.Add(new JObject { { "id", "mod-1" }, { "item_reference", "player_item:hard_currency" }, { "attribute", "quantity" }, { "value", 250 }, { "reason", 3 } });
		});

		Play.ToLobby(false);

		// mod-x, which has no item_reference, is still recorded as applied, and mod-1 after it
		// takes effect.
		Assert.Contains("mod-x", PlayerDataReviser.AppliedRevisions);
		Assert.Equal(250, Millionaire.Instance.User.ItemCount("hard_currency"));
	}

	[Fact]
	public void ChangesMadeWhileOfflineGoUpWhenTheServerAnswersAgain()
	{
		Play.ToLobby();
		Background();
		Assert.Equal(25, (int)ServerAccount()["Items"]["player_item:hard_currency"]["quantity"]);

		// Only the server is unreachable here; unlike PlatformUi.Offline, the device's
		// reachability is left as it is.
		Velrilix.Library.Web.ServerStandIn.Offline = true;
		try
		{
			Millionaire.Instance.User.UnsafeGrant("hard_currency", new TransactionData("test", "test"), 5);
			Background();
		}
		finally
		{
			Velrilix.Library.Web.ServerStandIn.Offline = false;
		}
		// The grant made while offline did not reach the server, which still holds 25; the next
		// pause takes it up to 30.
		Assert.Equal(25, (int)ServerAccount()["Items"]["player_item:hard_currency"]["quantity"]);

		Engine.ApplicationPause(true);
		Play.Until(() => (int)ServerAccount()["Items"]["player_item:hard_currency"]["quantity"] == 30, 5, "the upload");
	}
}
