using System;
using System.Collections;
using System.Collections.Generic;
using VelrilixServices.LitJson;

/// <summary>
/// This container stores dictionaries so that, in the event that they have and don't store a piece of information, 
/// the user doesn't overwrite data that is already stored.
/// 
/// The PlayerData plugin tries to protect against this but we are seeing in many cases where more than one update is happening at the same time,
/// causing race conditions.  These dictionaries are intended to combat that.
/// 
/// They are stateless in the sense that you don't need to interact with member variables or functions to instantiate a new instance.  Everything
/// is referenced declaratively at instantiation.
/// 
/// Usage:
/// var dictionary = new PlayerDataVariableKeyDictionary<int>("myDictionaryReference");
/// dictionary["myKey"] = 1;
/// Debug.Log(dictionary["myKey"]); // prints 1
/// 
/// </summary>
/// <typeparam name="T">The type of data that the dictionary stores.</typeparam>
public class PlayerDataVariableKeyDictionary<T> : IEnumerable<KeyValuePair<string, T>>
{
   /// <summary>
   /// A PlayerDataPage represents a single read/write unit for our dictionary container.  Every PlayerDataPage contains:
   ///     Keys            : A collection of indexes that map to key strings.  Writing only the Key data to the PD backing store will 'hide' the value
   ///                         since there won't be a corresponding index key.
   ///     Values          : A collection of the dictionary values that are stored at their corresponding index.
   /// </summary>
   /// <typeparam name="T1">Again just the type parameter for the dictionary itself.</typeparam>
   class PlayerDataPage<T1>
   {
      /// <summary>
      /// Opens the page stored under the reference, or creates empty dictionaries bound to that
      /// reference. Keys live under reference + "_keys" and values under the reference itself.
      /// </summary>
      public PlayerDataPage(string reference)
      {
         Keys = PlayerData.Read<PlayerDataDictionary<string, string>>(reference + "_keys", new PlayerDataDictionary<string, string>(reference + "_keys"));
         Values = PlayerData.Read<PlayerDataDictionary<string, T1>>(reference, new PlayerDataDictionary<string, T1>(reference));
      }

      public PlayerDataPage(PlayerDataDictionary<string, string> keys, PlayerDataDictionary<string, T1> values)
      {
         Keys = keys;
         Values = values;
      }

      public PlayerDataDictionary<string, string> Keys { get; set; }
      public PlayerDataDictionary<string, T1> Values { get; set; }

      public static PlayerDataPage<T1> Read(string reference)
      {
         var keysDictionary = PlayerData.Read<PlayerDataDictionary<string, string>>(reference + "_keys", null);
         var valuesDictionary = PlayerData.Read<PlayerDataDictionary<string, T1>>(reference, null);
         // A page exists only if both its key and value dictionaries are stored. A null result
         // ends the constructor's page scan.
         return keysDictionary != null && valuesDictionary != null ? new PlayerDataPage<T1>(keysDictionary, valuesDictionary) : null;
      }
   }

   /// <summary>
   /// Each page holds at most 50 slots, indexed "1" to "50".
   /// </summary>
   private const int DataPageKeyMax = 50;

   private List<PlayerDataPage<T>> dataPages;
   private Dictionary<string, T> completeDictionary;
   private string baseReference;
   private int maxDataPages;

   /// <summary>
   /// Sets up the dictionary.
   /// </summary>
   /// <param name="baseReference">
   /// The reference to the dictionary.
   /// The behavior is undefined if attempt to reference data pages of another dictionary.
   /// </param>
   /// <param name="maxDataPages">
   /// The maximum number of storage files to be allocated for this dictionary.
   /// If this value is non-positive, no limit is applied.
   /// </param>
   public PlayerDataVariableKeyDictionary(string baseReference, int maxDataPages = -1)
   {
      this.baseReference = baseReference;
      this.maxDataPages = maxDataPages;
      completeDictionary = new Dictionary<string, T>();

      // Read all data pages from storage
      dataPages = new List<PlayerDataPage<T>>();
      // Pages are read by consecutive reference until the first one that is missing. A page after
      // a gap is never loaded.
      while (true)
      {
         var nextPage = PlayerDataPage<T>.Read(NextDataPageReference);
         if (nextPage == null)
            break;

         dataPages.Add(nextPage);

         foreach (var pair in nextPage.Keys)
         {
            // An empty key string marks a freed slot, and a key without a stored value is skipped.
            // completeDictionary.Add throws if the same key appears in two slots.
            if (!String.IsNullOrEmpty(pair.Value) && nextPage.Values.ContainsKey(pair.Key))
               completeDictionary.Add(pair.Value, nextPage.Values[pair.Key]);
         }
      }
   }

   /// <summary>
   /// Gets a collection containing the keys in the <see cref="PlayerDataVariableKeyDictionary{T}"/>.
   /// </summary>
   public ICollection<string> Keys { get { return completeDictionary.Keys; } }

   /// <summary>
   /// Gets a collection containing the values in the <see cref="PlayerDataVariableKeyDictionary{T}"/>.
   /// </summary>
   public ICollection<T> Values { get { return completeDictionary.Values; } }

   /// <summary>
   /// Gets the number of key/value pairs contained in the <see cref="PlayerDataVariableKeyDictionary{T}"/>.
   /// </summary>
   public int Count { get { return completeDictionary.Count; } }

   /// <summary>
   /// Gets the string for the reference for the next data page.
   /// 
   /// Example:
   ///      Data Dictionary Reference:                  foo
   ///      0 Existing Data Pages:                      foo
   ///      1 Existing Data Page:                       foo#2
   ///      9 Existing Data Pages:                      foo#10
  /// </summary>
   string NextDataPageReference
   {
      get { return dataPages.Count == 0 ? baseReference : baseReference + '#' + (dataPages.Count + 1); }
   }

   public T this[string key]
   {
      get
      {
         return completeDictionary[key];
      }
      set
      {
         Add(key, value);
      }
   }

   /// <summary>
   /// Add a new key/value pair if the key does not already exist.
   /// </summary>
   /// <param name="key">The key of the element to add</param>
   /// <param name="val">The value of the element to add</param>
   /// <remarks>
   /// It is up to the caller to call PlayerData.Save.
   /// </remarks>
   /// <returns>True if adding a key has succeeded, false otherwise.</returns>
   public bool Add(string key, T val)
   {
      // Fail if attempting to add an item with a null key
      if (String.IsNullOrEmpty(key))
         return false;

      // An existing key is rewritten in its own slot, so only the value dictionary is written. If
      // no page holds the key, it falls through and gets a new slot.
      if (completeDictionary.ContainsKey(key))
      {
         foreach (var page in dataPages)
         {
            var index = page.Keys.GetKeyWithValue(key);
            if (index != null)
            {
               completeDictionary[key] = val;
               SetValueForKey(page, index, val);
               return true;
            }
         }
      }

      // Freed or unused slots in existing pages are used before any new page is created.
      foreach (var page in dataPages)
      {
         if (WriteToEmptyIndex(page, key, val))
            return true;
      }

      // If we've surpassed the maximum number of data pages, don't create a new one and write there.
      if (maxDataPages > 0 && dataPages.Count >= maxDataPages)
         return false;

      // Haven't found an empty index anywhere, create a new data page and save it there
      var page2 = new PlayerDataPage<T>(NextDataPageReference);

      // The page is added before writing so NextDataPageReference advances. The page reaches
      // storage through WriteToEmptyIndex.
      dataPages.Add(page2);
      return WriteToEmptyIndex(page2, key, val);
   }

   /// <summary>
   /// Gets the value for a certain key.
   /// This method is essentially a cut-open of Dictionary[string key] that returns a default value instead of throwing an exception when a key is not found.
   /// </summary>
   /// <param name="key">The key of the element to retrieve.</param>
   /// <param name="defaultValue">The default value to return</param>
   /// <returns>The value for the key if it exists, otherwise the default value. </returns>
   public T GetValue(string key, T defaultValue = default(T))
   {
      return completeDictionary.ContainsKey(key) ? completeDictionary[key] : defaultValue;
   }

   /// <summary>
   /// Determines whether the dictionary contains a specified key.
   /// </summary>
   /// <param name="key">The key to locate in the dictionary.</param>
   /// <returns>true if the <see cref="PlayerDataVariableKeyDictionary{T}"/> contains an element with the key; otherwise, false.</returns>
   public bool ContainsKey(string key)
   {
      return completeDictionary.ContainsKey(key);
   }

   /// <summary>
   /// Removes the element with the specified key from the <see cref="PlayerDataVariableKeyDictionary{T}"/>.
   /// </summary>
   /// <param name="key">The key of the element to remove.</param>
   /// <returns>true if the element is successfully removed; otherwise, false.</returns>
   public bool Remove(string key)
   {
      if (completeDictionary.ContainsKey(key))
      {
         foreach (var page in dataPages)
         {
            var index = page.Keys.GetKeyWithValue(key);
            if (index != null)
            {
               completeDictionary.Remove(key);
               // Only the key slot is blanked. The value stays in storage but is hidden, and the
               // slot can be reused by a later Add.
               page.Keys[index] = string.Empty;
               page.Keys.Write();
               return true;
            }
         }
      }
      return false;
   }

   /// <summary>
   /// Removes all elements from <see cref="PlayerDataVariableKeyDictionary{T}"/>.
   /// </summary>
   /// <remarks>
   /// It is up to the caller to call PlayerData.Save.
   /// </remarks>
   public void Clear()
   {
      completeDictionary.Clear();
      foreach(var dataPage in dataPages)
      {
         // The index list is copied so the page's key dictionary is not modified while it is being
         // enumerated.
         var indexList = new List<string>(dataPage.Keys.Keys);
         indexList.ForEach((index) =>
         {
            // Pages and slots are kept and only blanked, so the page count never shrinks and later
            // adds reuse these slots.
            dataPage.Keys[index] = string.Empty;
         });
         dataPage.Keys.Write();
      }
   }

   public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
   {
      return completeDictionary.GetEnumerator();
   }

   IEnumerator IEnumerable.GetEnumerator()
   {
      return GetEnumerator();
   }

   bool WriteToEmptyIndex(PlayerDataPage<T> page, string key, T val)
   {
      // First check for an empty slot in the data page,
      var index = page.Keys.GetKeyWithValue(string.Empty);
      if (index != null)
      {
         SetKeyAndValueAtIndexKey(page, index, key, val);
         return true;
      }
      if (page.Keys.Count < DataPageKeyMax)
      {
         // Slots are only ever blanked in this class, never removed, so Count + 1 is always an
         // unused index. With 3 slots in use, the new slot is "4".
         string indexString = (page.Keys.Count + 1).ToString();
         SetKeyAndValueAtIndexKey(page, indexString, key, val);
         return true;
      }

      return false;
   }

   void SetValueForKey(PlayerDataPage<T> page, string indexKey, T val)
   {
      // The key slot is unchanged, so only the value dictionary needs writing.
      page.Values[indexKey] = val;
      page.Values.Write();
   }

   void SetKeyAndValueAtIndexKey(PlayerDataPage<T> page, string indexKey, string key, T val)
   {
      page.Keys[indexKey] = key;
      page.Values[indexKey] = val;
      completeDictionary[key] = val;
      // Keys and values are written inside one Transaction that is then committed, so a key is not
      // stored apart from its value.
      using (var transaction = new Transaction())
      {
         page.Keys.Write();
         page.Values.Write();
         transaction.Commit();
      }
   }
}
