/*
 * Holds purchase reference data in a static dictionary keyed by Reference, filled from
 * ReferenceDataStore by Load and then read by key, by predicate or as a whole list. The loaded
 * flag makes Load a no-op after the first success. Unload resets only that flag, and queries need
 * entries to be filled first.
 */
using System.Collections.Generic;

public static class PurchaseStore 
{
    private static Dictionary<string, Model.Purchase> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // The dictionary is kept, so reads still work after this call. The next Load rebuilds it
        // even without force.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Purchase.All());
        loaded = true;
    }

    public static Model.Purchase Get(string reference)
    {
        if (reference == null)
            return null;

        Model.Purchase value;
        // A reference with no matching purchase leaves value null, which is what the caller
        // receives.
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.Purchase Find(System.Predicate<Model.Purchase> predicate)
    {
        foreach (Model.Purchase value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.Purchase> All(System.Predicate<Model.Purchase> predicate = null)
    {
        if(predicate == null)
            return new List<Model.Purchase>(entries.Values);

        List<Model.Purchase> result = new List<Model.Purchase>();
        foreach (Model.Purchase value in entries.Values)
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

    public static void AddFromList(Model.Purchase[] list)
    {
        entries = new Dictionary<string, Model.Purchase>();
        foreach(Model.Purchase item in list)
            entries.Add(item.Reference, item);
    }
}
