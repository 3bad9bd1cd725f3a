/*
 * Wraps a private Dictionary so that a player data record can be used through IDictionary. Each
 * read or change is passed straight to that dictionary. The explicit ICollection members go to the
 * same store, casting it because Dictionary exposes those members only through the interface. No
 * member here writes the record itself.
 */
using System.Collections;
using System.Collections.Generic;

/**
 * @class PlayerDataDictionary A dictionary kept in the player data under its reference: its JSON record is
 * the dictionary itself. Changes are kept once the caller calls Write().
 */
[SQLiteModelName("player_data_dictionary")]
public class PlayerDataDictionary<K, V> : PlayerData, IDictionary<K, V>
{
    /// <summary>
    /// The only store of entries. Readonly keeps the same instance for the object's life, while its
    /// contents change freely.
    /// </summary>
    private readonly Dictionary<K, V> entries = new Dictionary<K, V>();

    public PlayerDataDictionary() { }

    public PlayerDataDictionary(string reference) : base(reference) { }

    public V this[K key]
    {
        // Throws KeyNotFoundException for a missing key. The setter adds the key or overwrites it.
        get { return entries[key]; }
        set { entries[key] = value; }
    }

    public ICollection<K> Keys { get { return entries.Keys; } }

    public ICollection<V> Values { get { return entries.Values; } }

    public int Count { get { return entries.Count; } }

    public void Add(K key, V value)
    {
        // Unlike the indexer setter, this throws ArgumentException on a duplicate key.
        entries.Add(key, value);
    }

    public bool ContainsKey(K key)
    {
        return entries.ContainsKey(key);
    }

    public bool TryGetValue(K key, out V value)
    {
        return entries.TryGetValue(key, out value);
    }

    public bool Remove(K key)
    {
        return entries.Remove(key);
    }

    /** The first key that holds the value, or the default (null) when none does. */
    public K GetKeyWithValue(V value)
    {
        // Dictionary iteration order is not guaranteed, so with several matching keys "first"
        // means first met in iteration.
        foreach (var entry in entries)
        {
            // The default comparer copes with a null value, where calling entry.Value.Equals would
            // throw.
            if (EqualityComparer<V>.Default.Equals(entry.Value, value))
            {
                return entry.Key;
            }
        }
        // For a value-type K this default (such as 0) may also be a real key, so the result cannot
        // tell "none" from a match.
        return default(K);
    }

    public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
    {
        return entries.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return entries.GetEnumerator();
    }

    bool ICollection<KeyValuePair<K, V>>.IsReadOnly { get { return false; } }

    void ICollection<KeyValuePair<K, V>>.Add(KeyValuePair<K, V> item) { entries.Add(item.Key, item.Value); }

    void ICollection<KeyValuePair<K, V>>.Clear() { entries.Clear(); }

    /// <summary>
    /// Matches only when both the key and the value are equal.
    /// </summary>
    bool ICollection<KeyValuePair<K, V>>.Contains(KeyValuePair<K, V> item) { return ((ICollection<KeyValuePair<K, V>>)entries).Contains(item); }

    void ICollection<KeyValuePair<K, V>>.CopyTo(KeyValuePair<K, V>[] array, int index) { ((ICollection<KeyValuePair<K, V>>)entries).CopyTo(array, index); }

    bool ICollection<KeyValuePair<K, V>>.Remove(KeyValuePair<K, V> item) { return ((ICollection<KeyValuePair<K, V>>)entries).Remove(item); }
}
