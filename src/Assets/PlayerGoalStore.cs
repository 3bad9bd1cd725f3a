/*
 * Keeps the player's goals in memory, keyed by each goal's own reference, and answers queries over
 * them. Load brings up the database and the goal and stage stores, then hands every stored goal to
 * Replace, which clears invalid goals and fills in missing expiration dates. The active, expired
 * and per-type views are deferred filters over the live dictionary, so they reflect later changes.
 * GetEmptyPlayerGoal hands back a goal with an empty goal reference, or adds a new one under a
 * free numeric key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ninja.Data;
//using Model.Utils;
using Model;

public static class PlayerGoalStore
{
    /// <summary>
    /// Keyed by PlayerGoal.Reference and null until Load or Replace runs, so every accessor needs
    /// one of them to have run first.
    /// </summary>
    private static Dictionary<string, PlayerGoal> goals;

    public static bool Loaded { get; private set; }

    public static IEnumerable<PlayerGoal> All           { get { return goals.Values; } }
    public static IEnumerable<PlayerGoal> AllActive     { get { return All.Where(playerGoal => playerGoal.IsActive); } }
    /// <summary>
    /// Goals without a goal model are dropped before IsExpired is read.
    /// </summary>
    public static IEnumerable<PlayerGoal> AllExpired    { get { return All.Where(playerGoal => playerGoal.GoalModel != null && playerGoal.IsExpired); } }

    public static void Unload() 
    {
        Loaded = false;
    }
    
    public static void Load(bool force = false)
    { 
        if (Loaded && !force) { return; }
        Database.Load();
        GoalStore.Load(force);
        StageStore.Load(force);

        goals = new Dictionary<string, PlayerGoal>();
        Replace(PlayerData.ReadAllFromDB<PlayerGoal>());

        // Loaded is set only after Replace completes, so an exception while loading leaves the
        // store unloaded and the next Load tries again.
        Loaded = true;
    }
    
    public static void Replace(List<PlayerGoal> newGoals) 
    { 
        goals = new Dictionary<string, PlayerGoal>();
        foreach (var goal in newGoals)
        {
            // The indexer is used rather than Add, so a duplicate reference keeps the last goal
            // read. Invalid goals stay in the dictionary after their data is cleared.
            goals[goal.Reference] = goal;

            if (!goal.IsValid)
            {
                goal.ClearAllData();
            }
            else
            {
                PopulatePlayerGoalExpirationDateIfNecessary(goal);
            }
        }
    }

    public static void FixBrokenStageReferences(string maxUnlockedStageRef)
    {
        foreach (PlayerGoal goal in goals.Values)
        {
            goal.FixBrokenStageReferencesIfNecessary(maxUnlockedStageRef);
        }
    }
    
    public static PlayerGoal Get(string reference) 
    {
        // Throws KeyNotFoundException for an unknown reference rather than returning null.
        return goals [reference];
    }

    public static IEnumerable<PlayerGoal> AllActiveOfFulfillmentType(Goal.FulfillmentType type)
    {
        return AllActive.Where(goal => goal.GoalModel.Type == type);
    }

    public static IEnumerable<PlayerGoal> GetAllAssociatedWithGoal(string reference) {
        return from goal in All where goal.GoalReference == reference select goal;
    }

    public static IEnumerable<string> AllActiveGoalModelReferences()
    {
        return AllActive.Map(pg => pg.GoalReference);
    }

    public static IEnumerable<string> AllGoalModelReferences()
    {
        return All.Map(pg => pg.GoalReference);
    }

    public static PlayerGoal GetEmptyPlayerGoal()
    {
        foreach (PlayerGoal goal in goals.Values)
        {
            // A goal whose goal reference is empty counts as free and is handed out again before
            // any new key is made.
            if (goal.GoalReference == string.Empty)
            {
                return goal;
            }
        }

        // The current count is tried as a key first. Example: keys "0", "1" and "3" give a count
        // of 3, and "3" is taken, so the loop tries "0", then "1", and stops at "2". With n keys,
        // one of which is "n", at most n-1 of "0".."n-1" can be taken, so the loop always finds a
        // free key.
        string key = goals.Keys.Count.ToString();
        if (goals.ContainsKey(key))
        {
            // Still not at a suitable key
            for (int num = 0; num < goals.Keys.Count; ++num)
            {
                key = num.ToString();
                if (!goals.ContainsKey(key))
                {
                    // Found a suitable key
                    break;
                }
            }
        }

        PlayerGoal newGoal = new PlayerGoal(key);
        goals.Add(key, newGoal);
        return newGoal;
    }

    private static void PopulatePlayerGoalExpirationDateIfNecessary(PlayerGoal pg)
    {
        if (!pg.IsValid) { return; }
        
        // A date is filled in only when it is missing or not after the start, so a stored later
        // expiration is kept.
        if (pg.ExpirationDate <= pg.StartDate) 
        {
            DateTime expiration;
            try 
            { 
                expiration = pg.StartDate + TimeSpan.FromHours (pg.GoalPlacementModel.RefreshIntervalHours); 
            }
            catch (ArgumentOutOfRangeException) 
            { 
                expiration = DateTime.MaxValue; 
            }
            pg.SetExpirationDate (expiration);
        }
    }

}
