/*
 * Stores a list of non-empty strings across PlayerDataDictionary pages of up to MAX_KEYS slots
 * each. The pages are referenced as baseReference, baseReference#2, baseReference#3, and so on.
 * Removing or clearing blanks a slot with an empty string instead of deleting the key, and Add
 * reuses such blanks before appending new keys or pages. allItems mirrors every non-empty value in
 * memory and is kept in step by WriteToKey.
 */
using System.Collections;
using System.Collections.Generic;

public class PlayerDataStringCollection : IEnumerable<string>
{
    private List<PlayerDataDictionary<string, string>> dataPages;
    private List<string> allItems;

    private string baseReference;

    private int maxDataPages;

    public PlayerDataStringCollection(string baseReference, int maxDataPages = -1)
    {
        this.baseReference = baseReference;
        this.maxDataPages = maxDataPages;

        allItems = new List<string>();
        dataPages = new List<PlayerDataDictionary<string, string>>();

        // Loading stops at the first page reference with no stored row, so pages must exist
        // without gaps.
        while (true)
        {
            string nextPageRef = NextDataPageReference;
            var page = PlayerData.Read(nextPageRef, (PlayerDataDictionary<string, string>)null);

            if (page != null)
            {
                dataPages.Add(page);
                allItems.AddRange(new List<string>(page.Values).FindAll((item) => !string.IsNullOrEmpty(item)));
            }
            else
            {
                break;
            }
        }
    }

    public int Count { get { return allItems.Count; } }

    private string NextDataPageReference
    {
        get
        {
            // The first page uses the bare reference and the second uses "#2", so no page is ever
            // named "#1".
            return dataPages.Count == 0
              ? baseReference
              : baseReference + '#' + (dataPages.Count + 1);
        }
    }

    /// <summary>
    /// Empty strings are rejected, but duplicates are not, so the same string can fill two slots. A
    /// maxDataPages of zero or less (the default is -1) allows any number of pages. A new page is
    /// first saved when WriteToKey writes it.
    /// </summary>
    public bool Add(string item)
    {
        if (string.IsNullOrEmpty(item))
        {
            return false;
        }
        foreach (var page in dataPages)
        {
            if (WriteToEmptyKey(page, item))
            {
                return true;
            }
        }
        if (maxDataPages > 0 && dataPages.Count >= maxDataPages)
        {
            return false;
        }
        var newPage = new PlayerDataDictionary<string, string>(NextDataPageReference);
        dataPages.Add(newPage);
        return WriteToEmptyKey(newPage, item);
    }

    /// <summary>
    /// Blanks only the first matching slot found and removes one occurrence from allItems.
    /// </summary>
    public bool Remove(string item)
    {
        foreach (var page in dataPages)
        {
            string key = page.GetKeyWithValue(item);
            if (key != null)
            {
                WriteToKey(page, key, string.Empty);
                return true;
            }
        }
        return false;
    }

    public bool Contains(string item)
    {
        return allItems.Contains(item);
    }

    /// <summary>
    /// Returns the live internal list; changes made to it are not written to any page.
    /// </summary>
    public List<string> AsList()
    {
        return allItems;
    }

    /// <summary>
    /// Keys are kept and set to empty strings, so each page stays the same size and its slots are
    /// reused by Add.
    /// </summary>
    public void Clear()
    {
        allItems.Clear();
        foreach (var page in dataPages)
        {
            var keys = new List<string>(page.Keys);
            foreach (var key in keys)
            {
                page[key] = string.Empty;
            }
            page.Write();
        }
    }

    public IEnumerator<string> GetEnumerator()
    {
        return allItems.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return (System.Collections.IEnumerator)allItems.GetEnumerator();
    }

    private void WriteToKey(PlayerDataDictionary<string, string> dataPage, string key, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            allItems.Add(value);
        }
        else
        {
            // The old value has to be read before the assignment below, because it is what gets
            // removed from allItems.
            allItems.Remove(dataPage[key]);
        }
        dataPage[key] = value;
        dataPage.Write();
    }

    /// <summary>
    /// Prefers a blank slot. Otherwise it appends the key Count, for example "3" after "0".."2",
    /// which works because keys are never deleted, only blanked. It returns false once the page
    /// holds MAX_KEYS (50) non-blank slots.
    /// </summary>
    private bool WriteToEmptyKey(PlayerDataDictionary<string, string> dataPage, string value)
    {
        string key = dataPage.GetKeyWithValue(string.Empty);
        if (key != null)
        {
            WriteToKey(dataPage, key, value);
            return true;
        }
        else if (dataPage.Count < PlayerData.MAX_KEYS)
        {
            WriteToKey(dataPage, dataPage.Count.ToString(), value);
            return true;
        }

        return false;
    }
}
