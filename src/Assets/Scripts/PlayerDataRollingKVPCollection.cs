/*
 * Keeps a bounded, insertion-ordered map on top of two 50-slot PlayerDataDictionary pages: one
 * maps slot numbers to keys, the other maps slot numbers to values. Slots fill in a ring; the slot
 * after the newest entry holds the LAST_ADDED marker, so at most 49 entries persist and each Add
 * overwrites the oldest slot. An in-memory Dictionary mirrors the live entries for every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/*
  Sometimes we need an order abided dictionary that can grow longer than
  data keys allotment (50 keys) by replacing the oldest keys. Because
  PlayerDataDictionary cannot be reorganized, this class is a special
  case of collection instance that maintains the natural order of insertion.
 */
public class PlayerDataRollingKVPCollection<T> : IEnumerable<KeyValuePair<string, T>>
{
    private const string LAST_ADDED = "last_added_index";

    private PlayerDataDictionary<string, string> keys;
    private PlayerDataDictionary<string, T> values;

    private Dictionary<string, T> dictionary;

    /// <summary>
    /// Despite its name, this is the slot holding the marker, which is where the next Add writes.
    /// </summary>
    private int lastAddedIndex;

    public PlayerDataRollingKVPCollection(string dictionaryReference)
    {
        dictionary = new Dictionary<string, T>();
        var keysReference = dictionaryReference + "_keys";
        keys = PlayerData.Read(keysReference, new PlayerDataDictionary<string, string>(keysReference));
        values = PlayerData.Read(dictionaryReference, new PlayerDataDictionary<string, T>(dictionaryReference));

        // With no marker stored, GetIntIndexForKey returns -1 and writing starts at slot 0.
        lastAddedIndex = Math.Max(0, GetIntIndexForKey(LAST_ADDED));

        // Visits slots from oldest to newest, for example 8..49 then 0..7 when the marker is at 7,
        // so a key stored in several slots ends with its newest value. The marker slot and slots
        // without a value are skipped.
        for (int i = 1; i <= 50; i++)
        {
            var slot = ((lastAddedIndex + i) % 50).ToString();
            if (!keys.ContainsKey(slot) || keys[slot] == LAST_ADDED || !values.ContainsKey(slot))
                continue;

            dictionary[keys[slot]] = values[slot];
        }
    }

    public ICollection<string> Keys { get { return dictionary.Keys; } }
    public ICollection<T> Values { get { return dictionary.Values; } }
    public int Count { get { return dictionary.Count; } }

    public T this[string key] { get { return dictionary[key]; } }

    /// <summary>
    /// Writes into the marker slot, advances it (49 wraps to 0), and overwrites the oldest slot
    /// with the marker. The evicted key leaves memory only when no other slot still holds it, which
    /// happens when the key was added again later.
    /// </summary>
    public void Add(string key, T value)
    {
        dictionary[key] = value;
        using (Transaction t = new Transaction())
        {
            SetKeyAndValueAtInternalIndex(lastAddedIndex, key, value);
            lastAddedIndex = lastAddedIndex >= 49 ? 0 : lastAddedIndex + 1;
            var evictedIndex = lastAddedIndex.ToString();
            var evicted = keys.ContainsKey(evictedIndex) ? keys[evictedIndex] : null;
            SetKeyAndValueAtInternalIndex(lastAddedIndex, LAST_ADDED, default(T));
            if (evicted != null && evicted != LAST_ADDED && GetIndexForKey(evicted) == null)
                dictionary.Remove(evicted);
            t.Commit();
        }
    }

    public bool ContainsKey(string key)
    {
        return dictionary.ContainsKey(key);
    }

    public T GetValue(string key, T defaultValue = default(T))
    {
        return dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;
    }

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
    {
        return dictionary.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return (System.Collections.IEnumerator)GetEnumerator();
    }

    private void SetKeyAndValueAtInternalIndex(int index, string key, T val)
    {
        SetKeyAndValueAtIndexKey(index.ToString(), key, val);
    }

    private int GetIntIndexForKey(string key)
    {
        int index;
        if (!int.TryParse(GetIndexForKey(key), out index))
        {
            return -1;
        }
        return index;
    }

    private void SetKeyAndValueAtIndexKey(string indexKey, string key, T val)
    {
        using (Transaction t = new Transaction())
        {
            keys[indexKey] = key;
            keys.Write(true);

            if (val != null)
            {
                values[indexKey] = val;
                values.Write(true);
            }
            t.Commit();
        }
    }

    /// <summary>
    /// Linear scan that returns the first slot whose key matches, or null.
    /// </summary>
    private string GetIndexForKey(string key)
    {
        foreach (var entry in keys)
        {
            if (entry.Value == key)
                return entry.Key;
        }
        return null;
    }
}
