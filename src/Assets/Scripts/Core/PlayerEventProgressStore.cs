/*
 * Keeps the player's event progress slots keyed by slot reference, each pointing at an event
 * through EventReference. GetNew hands out a slot for a new event, preferring empty or expired
 * slots over creating one, and ClearExpired empties slots whose event is gone or expired.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Model;
using UnityEngine;

public static class PlayerEventProgressStore
{
    private static Dictionary<string, PlayerEventProgress> entries;

    public static bool Loaded { get; private set; }

    public static List<PlayerEventProgress> All {
        get {
            return new List<PlayerEventProgress>(entries.Values);
        }
    }

    public static IEnumerable<string> AllEventReferences() {
        ClearExpired(Millionaire.Instance.User);
        return All.Map((e) => e.EventReference);
    }

    public static void Unload() {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) {
            return;
        }
        Database.Load();
        entries = new Dictionary<string, PlayerEventProgress>();
        Replace(PlayerData.ReadAllFromDB<PlayerEventProgress>());
        // Loaded is set only after the entries are read.
        Loaded = true;
    }

    public static void Replace(List<PlayerEventProgress> newEntries) {
        entries.Clear();
        foreach (var entry in newEntries)
        {
            entries.Add(entry.Reference, entry);
        }
    }

    public static PlayerEventProgress Get(string reference) {
        // Searches by the event a slot points at, not by slot key, and returns null when none
        // match.
        return All.Find(e => e.EventReference == reference);
    }

    public static PlayerEventProgress GetNew() {
        foreach (var pep in entries.Values) {
            if (pep.EventReference == string.Empty) {
                return pep;
            }
        }
        foreach (var pep in entries.Values) {
            var eventVal = EventHelper.GetEvent(pep.EventReference);
            // Slots whose event no longer exists or has expired are reused.
            if (eventVal == null || eventVal.IsExpired()) {
                return pep;
            }
        }
        // New keys are numbered from the entry count, and if that is taken the first free number
        // below it is used: keys "0" and "2" give count 2, "2" is taken, so the scan settles on
        // "1". A free number always exists, since n keys cannot cover all of 0 to n.
        var newRef = entries.Keys.Count.ToString();
        if (entries.ContainsKey(newRef))
        {
            for (int i = 0; i < entries.Keys.Count; i++)
            {
                newRef = i.ToString();
                if (!entries.ContainsKey(newRef))
                {
                    break;
                }
            }
        }
        var newPep = new PlayerEventProgress(newRef);
        // The new slot exists only in memory; nothing is written here.
        entries.Add(newRef, newPep);
        return newPep;
    }

    public static bool ClearExpired(User user)
    {
        var expiredEvents = All.FindAll((progress) => {
            var eventVal = EventHelper.GetEvent(progress.EventReference);
            return eventVal == null || eventVal.IsExpired();
        });
        expiredEvents.ForEach((progress) => {
            progress.SetNewEvent(string.Empty);
        });
        // True when at least one slot was cleared.
        return !expiredEvents.IsEmpty();
    }
}
