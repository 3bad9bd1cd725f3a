/*
 * Holds the player's progress records for meta goals, keyed by reference, and creates them on
 * demand. Load brings up the meta goal and FTUE stores and the database, fills the dictionary from
 * stored records, and only then initializes the FTUE manager, so the manager runs with the records
 * already loaded. Get creates and persists a zeroed record for any meta goal the catalog knows.
 * Reset deletes a record, so the next Get starts that goal afresh.
 */
using Model;
using Ninja.Data;
using System;
using System.Collections.Generic;

public static class PlayerMetaGoalStore
{
    private static Dictionary<string, PlayerMetaGoal> playerMetaGoals = new Dictionary<string, PlayerMetaGoal>();
    public static bool Loaded { get; private set; }

    public static void Unload()
    {
        Loaded = false;
        // Clearing is needed because Load adds each stored record with Add, which throws on a key
        // already present.
        playerMetaGoals.Clear();
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) { return; }
        Loaded = true;

        MetaGoalStore.Load();
        FTUEStore.Load();
        Database.Load();

        List<PlayerMetaGoal> storedMetaGoals    = PlayerData.ReadAllFromDB<PlayerMetaGoal>();

        foreach(PlayerMetaGoal playerGoal in storedMetaGoals)
        {
            playerMetaGoals.Add(playerGoal.Reference, playerGoal);
        }

        FTUEManager.Initialize();
    }

    public static List<PlayerMetaGoal> All(Predicate<PlayerMetaGoal> predicate = null)
    {
        if (predicate == null)
        {
            // Both branches return a new list, so callers can change it without touching the
            // store.
            return new List<PlayerMetaGoal>(playerMetaGoals.Values);
        }

        List<PlayerMetaGoal> filtered = new List<PlayerMetaGoal>();

        foreach(PlayerMetaGoal pg in playerMetaGoals.Values)
        {
            if (predicate(pg))
            {
                filtered.Add(pg);
            }
        }

        return filtered;
    }

    public static PlayerMetaGoal Get(string reference)
    {
        if (reference == null) 
        {
            return null;
        }

        if (!playerMetaGoals.ContainsKey(reference))
        {
            // References unknown to the catalog get no record, and Get then returns null.
            if (MetaGoalStore.Get(reference) != null)
            {
                // Meta goal exists in the goal set -- create a new entry
                PlayerMetaGoal newPlayerGoal = new PlayerMetaGoal(reference, 0);
                newPlayerGoal.Write(true);

                playerMetaGoals.Add(reference, newPlayerGoal);
            }
        }

        PlayerMetaGoal playerGoal;
        playerMetaGoals.TryGetValue(reference, out playerGoal);
        return playerGoal;
    }

    public static IEnumerable<string> AllMetaGoalReferences()
    {
        return All().Map(pg => pg.Reference);
    }

    public static void Reset(string reference)
    {
        if (reference == null || !playerMetaGoals.ContainsKey(reference)) { return; }

        playerMetaGoals[reference].Delete();
        playerMetaGoals.Remove(reference);
    }
}
