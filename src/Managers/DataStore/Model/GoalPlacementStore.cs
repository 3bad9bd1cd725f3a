/*
 * Caches GoalPlacement reference data by Reference and adds named views over it: the enabled
 * placements, the core weekly and daily pair, and the two ad theatre placements. Each named view
 * resolves a fixed key through Get on every access, so it sees whatever the last Load stored.
 * Which daily placement is used depends on the retention_goals A/B test at the moment of the call.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GoalPlacementStore
{
    private static Dictionary<string, GoalPlacement> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GoalPlacement.All());
        loaded = true;
    }

    public static GoalPlacement Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        GoalPlacement entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GoalPlacement Find(Predicate<GoalPlacement> predicate)
    {
        foreach (GoalPlacement entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GoalPlacement> All(Predicate<GoalPlacement> predicate = null)
    {
        if (predicate == null)
        {
            return new List<GoalPlacement>(entries.Values);
        }
        else
        {
            List<GoalPlacement> list = new List<GoalPlacement>();
            foreach (GoalPlacement entry in entries.Values)
            {
                if (predicate(entry))
                {
                    list.Add(entry);
                }
            }
            return list;
        }
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    // Returns the number of entries currently in the store.
    public static int Count()
    {
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(GoalPlacement[] list)
    {
        entries = new Dictionary<string, GoalPlacement>();
        foreach (GoalPlacement entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }

    public static IEnumerable<GoalPlacement> AllActive
    {
        get
        {
            // A new list of enabled placements is built on each access.
            return All(gp => gp.Enabled);
        }
    }

    /// <summary>
    /// This iterator runs anew on each enumeration: weekly comes first only when its Enabled is
    /// true, and the daily placement always follows without an Enabled check. It reads
    /// weeklyPlacement.Enabled, so the weekly entry must be loaded.
    /// </summary>
    public static IEnumerable<GoalPlacement> AllActiveCore
    {
        get
        {
            GoalPlacement weeklyPlacement = WeeklyGoalPlacement;
            if (weeklyPlacement.Enabled)
            {
                yield return weeklyPlacement;
            }
            yield return DailyGoalPlacement;
        }
    }

    public static GoalPlacement WeeklyGoalPlacement
    {
        get
        {
            return Get("weekly");
        }
    }

    public static bool DailyGoalIsRetentionGoals
    {
        get
        {
            return ABTests.IsActive("retention_goals");
        }
    }

    public static GoalPlacement DailyGoalPlacement
    {
        get
        {
            // With retention_goals active, the retention entry is used, otherwise daily; Get
            // returns null if that key is absent.
            return Get(DailyGoalIsRetentionGoals ? "retention" : "daily");
        }
    }

    public static IEnumerable<GoalPlacement> AllActiveAdTheatre
    {
        get
        {
            // The meta placement comes first, then the plain one; neither is checked for Enabled,
            // and either may be null if its key is missing.
            yield return AdTheatreMetaPlacement;
            yield return AdTheatrePlacement;
        }
    }

    public static GoalPlacement AdTheatrePlacement
    {
        get
        {
            return Get("ad_theatre");
        }
    }

    public static GoalPlacement AdTheatreMetaPlacement
    {
        get
        {
            return Get("ad_theatre_meta");
        }
    }
}
