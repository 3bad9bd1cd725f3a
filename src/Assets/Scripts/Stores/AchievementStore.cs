/*
 * Caches achievements in a static dictionary keyed by Reference, filled from ReferenceDataStore by
 * Load. Every lookup reads entries, which stays null until Load or AddFromList runs, so one of
 * them must be called first. Unload only clears the loaded flag, so the old entries remain until
 * the next Load replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;

public static class AchievementStore {
    static Dictionary<string, Achievement> entries;
    static bool loaded;

    public static Achievement GetByActionType(Achievement.Action action) {
        // Returns the first match in dictionary enumeration order, so when several achievements
        // share an action, which one is returned follows that order. Returns null when there is no
        // match.
        var actions = All(achievement => achievement.ActionRequired == action);
        return actions.IsEmpty() ? null : actions.First();
    }

    public static List<Model.Achievement> AllEnabledAndVisible(Predicate<Achievement> predicate = null) {
        // Filters on Visible and on player eligibility first, then applies the optional predicate
        // to that result.
        var list = All(achievement => achievement.Visible && PlayerAchievementHelper.EligibleFor(achievement.Reference));
        return predicate == null ? list : list.FindAll(predicate);
    }

    public static IEnumerable<string> AllReferences() {
        return All().Map(achievement => achievement.Reference);
    }

    public static bool Contains(string reference) {
        // Scans all values instead of looking up the key. The result is the same because keys are
        // the References.
        return Find(achievement => achievement.Reference == reference) != null;
    }

    public static void Unload() {
        loaded = false;
    }

    public static void Load(bool force = false) {
        // Skipped once loaded, unless force is set. force is also passed on to
        // ReferenceDataStore.Load.
        if(loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Achievement.All());
        loaded = true;
    }

    public static Achievement Get(string reference) {
        // A null key would make the dictionary throw, so null is answered directly.
        if(reference == null)
            return null;

        Achievement achievement;
        entries.TryGetValue(reference, out achievement);
        return achievement;
    }

    public static Achievement Find(Predicate<Achievement> predicate) {
        foreach(var entry in entries.Values) {
            if(predicate(entry))
                return entry;
        }

        return null;
    }
    public static List<Achievement> All(Predicate<Achievement> predicate = null) {
        // Returns a new list, so callers can change it without affecting the store.
        if(predicate == null)
            return new List<Achievement>(entries.Values);

        var list = new List<Achievement>();
        foreach(var entry in entries.Values) {
            if(predicate(entry))
                list.Add(entry);
        }

        return list;
    }

    public static IEnumerable<string> AllKeys() {
        return new List<string>(entries.Keys);
    }

    public static int Count() {
        return entries.Keys.Count;
    }

    public static void AddFromList(Achievement[] list) {
        // Replaces the whole dictionary. A duplicate or null Reference makes Add throw, leaving
        // only the entries added before it.
        entries = new Dictionary<string, Achievement>();

        foreach(var achievement in list)
            entries.Add(achievement.Reference, achievement);
    }
}
