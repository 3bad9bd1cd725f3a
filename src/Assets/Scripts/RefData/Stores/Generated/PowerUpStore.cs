/*
 * Keeps power-up reference data in a static dictionary keyed by each power-up's Reference. Load
 * pulls the array from ReferenceDataStore once, then the loaded flag short-circuits further calls
 * until Unload or force. Lookups by key use the dictionary directly, while predicate searches walk
 * every stored value. Entries must be filled before any query.
 */
using System.Collections.Generic;

public static class PowerUpStore 
{
    private static Dictionary<string, Model.PowerUp> entries;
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
        AddFromList(ReferenceDataStore.RefData.PowerUp.All());
        loaded = true;
    }

    public static Model.PowerUp Get(string reference)
    {
        if (reference == null)
            return null;

        Model.PowerUp value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.PowerUp Find(System.Predicate<Model.PowerUp> predicate)
    {
        foreach (Model.PowerUp value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.PowerUp> All(System.Predicate<Model.PowerUp> predicate = null)
    {
        // Returns a fresh list each time. Changing it does not alter the store, but the power-up
        // objects are the same instances.
        if(predicate == null)
            return new List<Model.PowerUp>(entries.Values);

        List<Model.PowerUp> result = new List<Model.PowerUp>();
        foreach (Model.PowerUp value in entries.Values)
        {
            if(predicate(value))
                result.Add(value);
        }
        return result;
    }

    public static IEnumerable<string> AllKeys()
    {
        // A separate list of keys, so callers can change it or hold it while the store is
        // reloaded.
        return new List<string>(entries.Keys);
    }

    public static int Count()
    {
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.PowerUp[] list)
    {
        entries = new Dictionary<string, Model.PowerUp>();
        foreach(Model.PowerUp item in list)
            entries.Add(item.Reference, item);
    }
}
