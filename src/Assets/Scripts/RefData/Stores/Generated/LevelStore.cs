/*
 * Keeps level reference data keyed by Reference and works out a player's level and progress from
 * an XP total. The level math uses each level's position in All() as its index: position 0 is
 * level 1, and a level's RequiredXp is the XP at which that level starts. GetLevel, GetXpPair and
 * XpRequired all read that list, so Load must have filled entries first.
 */
using System.Collections.Generic;

public static class LevelStore 
{
    private static Dictionary<string, Model.Level> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Level.All());
        loaded = true;
    }

    public static Model.Level Get(string reference)
    {
        if (reference == null)
            return null;

        Model.Level value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.Level Find(System.Predicate<Model.Level> predicate)
    {
        foreach (Model.Level value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.Level> All(System.Predicate<Model.Level> predicate = null)
    {
        if(predicate == null)
            return new List<Model.Level>(entries.Values);

        List<Model.Level> result = new List<Model.Level>();
        foreach (Model.Level value in entries.Values)
        {
            if(predicate(value))
                result.Add(value);
        }
        return result;
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    public static int Count()
    {
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.Level[] list)
    {
        entries = new Dictionary<string, Model.Level>();
        foreach(Model.Level item in list)
            entries.Add(item.Reference, item);
    }

    public static int MaxLevel { get { return Count(); } }

    public static int GetLevel(long xP)
    {
        // Example with RequiredXp values 0, 100 and 250. For xP 150 the first entry above it is at
        // position 2, giving level 2. For xP 300 nothing matches, so index is -1 and the result is
        // MaxLevel, which is 3.
        int index = All().FindIndex(l => l.RequiredXp > xP);
        return index < 1 ? MaxLevel : index;
    }

    public static Utilities.Pair<int, int> GetXpPair(long xP, int level = -1)
    {
        if (level < 1)
            level = GetLevel(xP);

        List<Model.Level> levels = All();
        // The next level's threshold sits at position level. At the top level there is none, so
        // int.MaxValue becomes the bound. With the list above and xP 150 the pair is (50, 150). A
        // level above the count makes levels[level - 1] throw.
        int required = level >= levels.Count ? int.MaxValue : levels[level].RequiredXp;
        int lastRequired = levels[level - 1].RequiredXp;

        int current = (int)(xP - lastRequired);
        
        return Utilities.Pair.Create(current, required - lastRequired);
    }

    public static int XpRequired(int level)
    {
        List<Model.Level> levels = All();
        // A level outside 1 to Count gives -1 instead of throwing. Level 1 gives the first entry's
        // RequiredXp.
        return level < 1 || level > levels.Count ? -1 : All()[level - 1].RequiredXp;
    }
}
