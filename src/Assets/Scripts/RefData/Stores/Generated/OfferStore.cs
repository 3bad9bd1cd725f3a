/*
 * Stores offer reference data in a static dictionary keyed by Reference, copied from
 * ReferenceDataStore on the first Load and served to Get, Find, All, AllKeys and Count. The loaded
 * flag keeps later Load calls from rebuilding the dictionary unless force is set or Unload ran.
 * Queries made before any load find entries null and throw.
 */
using System.Collections.Generic;

public static class OfferStore 
{
    private static Dictionary<string, Model.Offer> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        // ReferenceDataStore is loaded before its Offer list is read, so the array passed to
        // AddFromList comes from loaded data.
        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Offer.All());
        loaded = true;
    }

    public static Model.Offer Get(string reference)
    {
        if (reference == null)
            return null;

        Model.Offer value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.Offer Find(System.Predicate<Model.Offer> predicate)
    {
        foreach (Model.Offer value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.Offer> All(System.Predicate<Model.Offer> predicate = null)
    {
        if(predicate == null)
            return new List<Model.Offer>(entries.Values);

        List<Model.Offer> result = new List<Model.Offer>();
        foreach (Model.Offer value in entries.Values)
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
        // Always matches the number of values, since each entry has exactly one key.
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.Offer[] list)
    {
        entries = new Dictionary<string, Model.Offer>();
        foreach(Model.Offer item in list)
            entries.Add(item.Reference, item);
    }
}
