/*
 * Applies inventory revisions sent from the server to local player data. Each revision key that
 * has been handled is kept in a list, which is saved in UserDataStore under "inventory_revisions",
 * and keys already in that list are skipped. ApplyRevisions handles every unapplied entry and then
 * empties the dictionary. ApplyMailRevisions handles only the entries that would become mailbox
 * messages and removes just those. Each revision is routed by its Reason code to a custom data
 * write, an invite reward message, or an item grant or removal. Invalid revisions are logged and
 * still marked as applied.
 */
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;
using Utilities;

public static class PlayerDataReviser
{
	private const string INVENTORY_REVISIONS = "inventory_revisions";
	private const int ADMIN_GRANT = 1;
	private const int INVITE_REWARD = 2;
	private const int CUSTOM_INVENTORY_MOD = 3;
	private const int ADMIN_GRANT_SPECIAL_MSG_1 = 4;
	private const int ADMIN_GRANT_SPECIAL_MSG_2 = 5;
	private const int ADMIN_GRANT_SPECIAL_MSG_3 = 6;

	private static MillionaireLogger logger;

	/// <summary>
	/// This is null until ApplyRevisions or ApplyMailRevisions loads it. The private apply and mark
	/// methods add to it without checking, so they depend on that load having happened.
	/// </summary>
	public static List<string> AppliedRevisions { get; private set; }

	public static void SetLogger(MillionaireLogger logger)
	{
		PlayerDataReviser.logger = logger;
	}

	public static bool ApplyRevisions(Dictionary<string, RemotePlayerDataManager.InventoryRevision> revisions, Model.User user)
	{
		// Reloaded from storage on every call, so the in-memory list matches the last saved list
		// before any new keys are added.
		AppliedRevisions = UserDataStore.GetObject<List<string>>(INVENTORY_REVISIONS, new List<string>());

		bool rerunUserStorePersists = false;
		foreach (KeyValuePair<string, RemotePlayerDataManager.InventoryRevision> revision in revisions)
		{
			if (AppliedRevisions.Contains(revision.Key))
			{
				continue;
			}

			// The |= keeps the result true once any revision reports a custom data write. The
			// caller then knows the locally persisted data must be rehydrated.
			rerunUserStorePersists |= ApplyRevision(revision.Key, revision.Value, user);
		}

		// The dictionary is emptied even when a revision failed, because failed revisions were
		// already marked as applied.
		revisions.Clear();
		return rerunUserStorePersists;
	}

	public static void ApplyMailRevisions(Dictionary<string, RemotePlayerDataManager.InventoryRevision> revisions, Model.User user)
	{
		AppliedRevisions = UserDataStore.GetObject<List<string>>(INVENTORY_REVISIONS, new List<string>());

		// The keys are copied into a new list before filtering, so entries can be removed from the
		// dictionary inside the loop below.
		List<string> mailRevisionKeys = (new List<string>(revisions.Keys)).FindAll(delegate (string key)
		{
			return !AppliedRevisions.Contains(key) && RevisionShouldBeAppliedAsMail(revisions[key]);
		});

		foreach (string mailRevisionKey in mailRevisionKeys)
		{
			ApplyRevision(mailRevisionKey, revisions[mailRevisionKey], user);
			// Only mail revisions that were applied are removed here. The rest stay in the
			// dictionary for a later ApplyRevisions call.
			revisions.Remove(mailRevisionKey);
		}
	}

	public static void ClearAppliedRevisions()
	{
		// If nothing has loaded the list yet, there is nothing to clear or save.
		if (AppliedRevisions == null)
		{
			return;
		}

		AppliedRevisions.Clear();
		UserDataStore.Set(INVENTORY_REVISIONS, JsonMapper.ToJson(AppliedRevisions));
	}

	private static bool RevisionShouldBeAppliedAsMail(RemotePlayerDataManager.InventoryRevision revision)
	{
		switch (revision.Reason)
		{
			case CUSTOM_INVENTORY_MOD:
				return false;
			case INVITE_REWARD:
				return true;
			// Any other reason becomes mail only when Value casts to a positive long. A value of 5
			// gives true. A value of -3 gives false, because a removal is applied straight to the
			// inventory. A value that cannot be cast also gives false.
			default:
				// In this case the adjustment should be only for positive integer values.
				long n;
				try
				{
					n = (long)revision.Value;
				}
				catch
				{
					return false;
				}

				return n > 0;
		}
	}

	// Returns true if the UserDataStore's locally persisted data is dirty and it should be rehydrated.
	private static bool ApplyRevision(string key, RemotePlayerDataManager.InventoryRevision revision, Model.User user)
	{
		switch (revision.Reason)
		{
			case CUSTOM_INVENTORY_MOD:
				// Custom modifications are the only path that can return true, because only they
				// write PlayerData entries directly.
				return ParseCustomRequest(key, revision);
			case INVITE_REWARD:
				ParseAsInviteReward(key, revision);
				break;
			default:
				ParseAsItemGrant(key, revision, user);
				break;
		}

		return false;
	}

	// Returns true if the UserDataStore's locally persisted data is dirty and it should be rehydrated.
	private static bool ParseCustomRequest(string key, RemotePlayerDataManager.InventoryRevision revision)
	{
		if (revision.Value == null)
		{
			LogInventoryAdjustmentError(revision, "null value");
			MarkRevisionAsApplied(key);
			return false;
		}

		// ItemReference has the form "name:key", so splitting on ':' must give exactly two parts.
		string[] items = revision.ItemReference == null ? new string[0] : revision.ItemReference.Split(':');
		// Because && binds tighter than ||, the reference is rejected only when both halves are
		// empty. For example, ":" is rejected, but "user_data:" passes.
		if (string.IsNullOrEmpty(revision.Attribute) || items.Length != 2 || string.IsNullOrEmpty(items[0]) && string.IsNullOrEmpty(items[1]))
		{
			LogInventoryAdjustmentError(revision, "invalid reference or attribute");
			MarkRevisionAsApplied(key);
			return false;
		}

		string persistenceName = items[0];
		string persistenceKey = items[1];
		Dictionary<string, object> persisted = PlayerData.ReadAsDictionary(persistenceName, persistenceKey);
		// When nothing is stored yet for "user_data", an empty dictionary is started. For any
		// other name, the revision fails.
		if (persisted == null)
		{
			// The test user doesn't have any data for this file name yet.
			if (persistenceName == "user_data")
			{
				persisted = new Dictionary<string, object>();
			}
			else
			{
				LogInventoryAdjustmentError(revision, "reference not found");
				MarkRevisionAsApplied(key);
				return false;
			}
		}

		// This sets the attribute to the revision's value, adding it if absent and overwriting it
		// if present.
		persisted[revision.Attribute] = revision.Value;
		LogInventoryAdjustment(revision);

		// Buffer attribute writes together with reason revision write so atomically successful through one SQLite transaction
		using (Transaction buffer = new Transaction())
		{
			PlayerData.WriteEntry(persistenceName, persistenceKey, persisted, true);
			AppliedRevisions.Add(key);
			UserDataStore.Set(INVENTORY_REVISIONS, JsonMapper.ToJson(AppliedRevisions));
			buffer.Commit();
		}

		// Returning true tells ApplyRevisions that saved player data changed underneath the store.
		return true;
	}

	private static void ParseAsInviteReward(string key, RemotePlayerDataManager.InventoryRevision revision)
	{
		string value = revision.Value as string;
		if (value == null)
		{
			LogInventoryAdjustmentError(revision, "null value");
			MarkRevisionAsApplied(key);
			return;
		}

		// The value is expected in three "::"-separated parts, and only the second and third are
		// used. As in the check above, the revision is rejected only when both of those parts are
		// empty.
		string[] split = value.Split(new string[] { "::" }, System.StringSplitOptions.None);
		if (split.Length != 3 || string.IsNullOrEmpty(split[1]) && string.IsNullOrEmpty(split[2]))
		{
			LogInventoryAdjustmentError(revision, "invalid value");
			MarkRevisionAsApplied(key);
			return;
		}

		LogInventoryAdjustment(revision);

		// Buffer AddMessage write together with reason revision write so atomically successful through one SQLite transaction
		using (Transaction buffer = new Transaction())
		{
			// The friend name is Base64-decoded. The friend id is used as it is.
			string friendName = split[1].DecodeFromBase64();
			string friendId = split[2];
			MailboxMessageStore.AddNewMessage(Model.MailboxMessage.NewFacebookInviteReward(friendName, friendId));
			AppliedRevisions.Add(key);
			UserDataStore.Set(INVENTORY_REVISIONS, JsonMapper.ToJson(AppliedRevisions));
			buffer.Commit();
		}
	}

	private static void ParseAsItemGrant(string key, RemotePlayerDataManager.InventoryRevision revision, Model.User user)
	{
		if (revision.ItemReference == null || ItemStore.Get(revision.ItemReference) == null)
		{
			LogInventoryAdjustmentError(revision, "invalid reference");
			MarkRevisionAsApplied(key);
			return;
		}

		long amt;
		try
		{
			amt = (long)revision.Value;
		}
		catch
		{
			LogInventoryAdjustmentError(revision, "non-integer value");
			MarkRevisionAsApplied(key);
			return;
		}

		// totalCount is what the user would hold if the raw amount were applied.
		long totalCount = user.ItemCount(revision.ItemReference) + amt;
		// A bound of int.MinValue means no bound is set. For example, with 8 held, an amount of 5
		// and an upper bound of 10, the total is 13, and the amount becomes max(0, 5 - 3) = 2, so
		// the count reaches exactly 10.
		if (revision.UpperBound > int.MinValue && amt > 0 && revision.UpperBound < totalCount)
		{
			amt = System.Math.Max(0, amt - (totalCount - revision.UpperBound));
		}

		// With 3 held, an amount of -5 and a lower bound of 0, the total is -2. The amount becomes
		// min(0, -5 - (-2)) = -3, which leaves 0.
		if (revision.LowerBound > int.MinValue && amt < 0 && revision.LowerBound > totalCount)
		{
			amt = System.Math.Min(0, amt - (totalCount - revision.LowerBound));
		}

		LogInventoryAdjustment(revision);

		// Buffer item grant write together with reason revision write so atomically successful through one SQLite transaction
		using (Transaction buffer = new Transaction())
		{
			//  If it is a negative integer, remove those items from the user's inventory.
			if (amt < 0)
			{
				long absAmt = -amt;
				// Removals come straight out of the inventory and are recorded under the
				// "admin_item_removal" transaction labels.
				user.Consume(revision.ItemReference, new TransactionData("admin_item_removal", "admin_item_removal"), absAmt);
			}
			else if (amt > 0)
			{
				// Positive grants are not added directly. They are delivered as a mailbox message,
				// with the amount narrowed to int.
				MailboxMessageStore.AddNewMessage(Model.MailboxMessage.NewAdminGrantItem(revision.ItemReference, (int)amt, GetItemGrantMessageForReasonCode(revision.Reason)));
			}

			AppliedRevisions.Add(key);
			UserDataStore.Set(INVENTORY_REVISIONS, JsonMapper.ToJson(AppliedRevisions));
			buffer.Commit();
		}
	}

	/// <summary>
	/// Reason codes 4 to 6 choose custom mailbox text keys. Every other code gets an empty string.
	/// </summary>
	private static string GetItemGrantMessageForReasonCode(int reasonCode)
	{
		switch (reasonCode)
		{
			case ADMIN_GRANT_SPECIAL_MSG_1:
				return "mailbox.admin_message_custom_1";
			case ADMIN_GRANT_SPECIAL_MSG_2:
				return "mailbox.admin_message_custom_2";
			case ADMIN_GRANT_SPECIAL_MSG_3:
				return "mailbox.admin_message_custom_3";
		}

		return string.Empty;
	}

	/// <summary>
	/// Invalid revisions are recorded as applied, so later syncs skip them instead of logging the
	/// same error again.
	/// </summary>
	private static void MarkRevisionAsApplied(string key)
	{
		using (Transaction buffer = new Transaction())
		{
			AppliedRevisions.Add(key);
			UserDataStore.Set(INVENTORY_REVISIONS, JsonMapper.ToJson(AppliedRevisions));
			buffer.Commit();
		}
	}

	private static void LogInventoryAdjustment(RemotePlayerDataManager.InventoryRevision revision)
	{
		// Logging is skipped when the logger converts to false, for example when SetLogger was
		// never called.
		if ((bool)logger)
		{
			logger.InventoryAdjustment(revision);
		}
	}

	private static void LogInventoryAdjustmentError(RemotePlayerDataManager.InventoryRevision revision, string error)
	{
		if ((bool)logger)
		{
			logger.InventoryAdjustmentError(revision, error);
		}
	}
}
