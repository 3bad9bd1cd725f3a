/*
 * Holds mailbox messages in memory keyed by reference, loading them from the player database and
 * persisting changes through each message's own Write. GetAvailableReference picks the slot a new
 * message should occupy, reusing read or expired slots before numbering new ones up to a limit of
 * 40.
 */
using System;
using System.Collections.Generic;
using Model;

public static class MailboxMessageStore
{
    private const int MAX_MESSAGES = 40;

    private static readonly Dictionary<string, MailboxMessage> Messages = new Dictionary<string, MailboxMessage>();

    public static bool Loaded { get; private set; }

    public static void Unload()
    {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force)
        {
            return;
        }

        Loaded = true;

        ItemStore.Load(force);
        Database.Load();
        Replace(PlayerData.ReadAllFromDB<MailboxMessage>());
    }

    public static void AddNewMessage(MailboxMessage message)
    {
        // A message with an existing reference replaces the stored one.
        Messages[message.Reference] = message;
        message.Write(true);

        EventManager.Trigger(EventKeys.NewMail, false);
    }

    public static List<MailboxMessage> All() {
        return new List<MailboxMessage>(Messages.Values);
    }

    public static List<MailboxMessage> AllValid()
    {
        return new List<MailboxMessage>(Messages.Values).FindAll((message) => message.Validate());
    }

    public static int Count()
    {
        return Messages.Count;
    }

    public static int UnseenCount()
    {
        int count = 0;
        foreach (var message in Messages.Values)
        {
            if (message.Validate() && !message.Seen)
            {
                count++;
            }
        }
        return count;
    }

    public static void MarkAllSeen()
    {
        foreach (var msg in Messages.Values)
        {
            if (!msg.Seen)
            {
                msg.Seen = true;
                msg.Write();
            }
        }
    }

    public static void Replace(List<MailboxMessage> toAdd)
    {
        Messages.Clear();
        foreach (var message in toAdd)
        {
            Messages.Add(message.Reference, message);
        }
    }

    public static string GetAvailableReference()
    {
        foreach (var message in Messages.Values)
        {
            // A read or expired message is reused first, in dictionary enumeration order.
            if (message.Read || message.CheckExpiry()) {
                return message.Reference;
            }
        }

        if (Messages.Count < MAX_MESSAGES) {
            // With 5 messages this returns "6".
            return (Messages.Count + 1).ToString();
        }

        // At the limit with nothing reusable, the message with the earliest ReceivedDate is
        // overwritten.
        var all = All();
        all.Sort((a, b) => a.ReceivedDate.CompareTo(b.ReceivedDate));
        return all[0].Reference;
    }

    public static MailboxMessage GetLatest()
    {
        var all = All();
        all.Sort((a, b) => a.ReceivedDate.CompareTo(b.ReceivedDate));
        // Sorted oldest first, so the last entry is the newest; an empty mailbox gives null.
        return all.Count > 0 ? all.Last() : null;
    }
}
