/*
 * Stores player data objects as JSON rows in one SQLite-backed table, keyed by a model name taken
 * from the object's type and a per-instance reference, with a dirty flag marking rows that still
 * need uploading. Typed readers rebuild objects from rows; dictionary readers and writers move raw
 * JSON maps. ReadAllDirty hands out dirty rows under "model:reference" keys, and ClearDirtyFlags
 * takes uploaded JSON under the same keys, so the two are used as a pair around an upload.
 * WriteEntries replaces the whole table at once. Every typed read goes through the nested record's
 * deserializer, which retries with patched number literals when parsing fails.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Mono.Data.Sqlite;
using VelrilixServices.LitJson;

/**
 * @class PlayerData A collection of all persistent user data. This
 * data is stored as JSON records in the local database.
 */
public class PlayerData
{
    /**
     * @property MAX_KEYS: The total number of keys that
     * can be stored in a single player data dictionary page.
     */
    public const int MAX_KEYS = 50;

    /// <summary>
    /// Column names, also used as the filter field in the database queries below.
    /// </summary>
    private const string MODEL = "model";
    private const string DIRTY = "dirty";
    private const string REFERENCE = "reference";
    /// <summary>
    /// Joins model and reference into one key, e.g. model "stats" and reference "main" give
    /// "stats:main".
    /// </summary>
    private const char MODEL_REFERENCE_SEPARATOR = ':';

    /**
     * @member { string } Reference: A unique name given to this data instance.
     */
    [JsonIgnore]
    public string Reference { get; private set; }

    public PlayerData() { }
    public PlayerData(string reference)
    {
        this.Reference = reference;
    }

    /// <summary>
    /// Rows whose JSON cannot be parsed even after patching come back null and are skipped, so one
    /// bad row does not stop the rest from loading.
    /// </summary>
    public static List<T> ReadAllFromDB<T>()
    where T : PlayerData
    {
        List<T> dataRecords = new List<T>();
        using (var data = Database.ReadRecord<DatabaseRecord>(MODEL, SQLiteModelNameAttribute.GetName(typeof(T)), "="))
        {
            while (data.Read())
            {
                var record = Database.ReadRow<DatabaseRecord>(data);
                var playerData = record.DeserializeData<T>();
                if (playerData == null)
                {
                    continue;
                }
                // Reference is excluded from the JSON by JsonIgnore, so it is restored from the
                // row's own column.
                playerData.Reference = record.Reference;
                dataRecords.Add(playerData);
            }
            data.Close();
        }

        return dataRecords;
    }

    public static Dictionary<string, Dictionary<string, object>> ReadAllDirty()
    {
        var entries = new Dictionary<string, Dictionary<string, object>>();
        using (var data = Database.ReadRecord<DatabaseRecord>(DIRTY, 1, "="))
        {
            while (data.Read())
            {
                var record = Database.ReadRow<DatabaseRecord>(data);
                // Dictionary.Add throws if two dirty rows share both model and reference.
                entries.Add(record.Model + MODEL_REFERENCE_SEPARATOR + record.Reference, record.DeserializeData<Dictionary<string, object>>());
            }
            data.Close();
        }
        return entries;
    }

    /// <summary>
    /// Returns defaultValue both when no row matches and when the stored JSON cannot be parsed.
    /// </summary>
    public static T Read<T>(string reference, T defaultValue = null)
      where T : PlayerData
    {
        var record = ReadRecord(SQLiteModelNameAttribute.GetName(typeof(T)), reference);
        if (record == null)
        {
            return defaultValue;
        }
        var result = record.DeserializeData<T>();
        if (result == null)
        {
            return defaultValue;
        }
        result.Reference = record.Reference;
        return result;
    }

    public static Dictionary<string, object> ReadAsDictionary(string model, string reference)
    {
        var record = ReadRecord(model, reference);
        // Parses directly with JsonMapper, without the patching retry, so a JsonException reaches
        // the caller.
        return (record == null) ? null : JsonMapper.ToObject<Dictionary<string, object>>(record.Json);
    }

    public static int GetDirtyCount()
    {
        return Database.CountWhere<DatabaseRecord>(DIRTY, 1);
    }

    public static void SetAllDirtyFlags(bool dirty)
    {
        Database.UpdateAll<DatabaseRecord>(DIRTY, dirty ? 1 : 0);
    }

    // Clears the flag of each uploaded entry that still holds what was uploaded; one changed since stays dirty.
    public static void ClearDirtyFlags(Dictionary<string, string> uploadedJson)
    {
        foreach (var entry in uploadedJson)
        {
            // Splits at the first separator, so the model part cannot hold ':' but the reference
            // part can; a key with no separator gives -1 and Remove throws.
            int separator = entry.Key.IndexOf(MODEL_REFERENCE_SEPARATOR);
            var record = ReadRecord(entry.Key.Remove(separator), entry.Key.Substring(separator + 1));
            // The stored JSON is re-serialized through a dictionary, so it matches only when the
            // uploaded string was produced the same way from the same content.
            if (record != null && JsonMapper.ToJson(record.DeserializeData<Dictionary<string, object>>()) == entry.Value)
            {
                record.IsDirty = false;
                Database.Save(record);
            }
        }
    }

    public static void WriteEntries(List<Dictionary<string, object>> entries)
    {
        var records = entries
        .Map((entry) =>
        {
            // Each entry carries its combined key under "reference"; it is removed from the
            // caller's dictionary so it is not stored in the json column.
            string reference = entry[REFERENCE] as string;
            entry.Remove(REFERENCE);

            var model = reference.Remove(reference.IndexOf(MODEL_REFERENCE_SEPARATOR));
            var actualReference = reference.Substring(reference.IndexOf(MODEL_REFERENCE_SEPARATOR) + 1);
            var valueJson = JsonMapper.ToJson(entry);
            return new DatabaseRecord(model, actualReference, valueJson);
        });

        using (Transaction t = new Transaction ())
        {
            // Clears rows of every model, not only those being written, before saving the new set;
            // all of it sits inside the transaction and is committed after the last save.
            DeleteAll();
            records.ForEach((entry) => Database.Save(entry));
            t.Commit();
        }
    }

    public static void WriteEntry(string model, string reference, Dictionary<string, object> entry, bool setDirty)
    {
        var valueJson = JsonMapper.ToJson(entry);
        var record = new DatabaseRecord(model, reference, valueJson);
        // This constructor leaves IsDirty false, so the result is just setDirty.
        record.IsDirty |= setDirty;
        Database.Save(record);
    }

    public static void DeleteAll()
    {
        Database.DeleteAll<DatabaseRecord>();
    }

    public static void DeleteAll<T>()
    {
        string model = SQLiteModelNameAttribute.GetName(typeof(T));
        // Removes only rows of T's model, unlike the parameterless DeleteAll.
        Database.Delete<DatabaseRecord>(MODEL, model);
    }

    /**
     * @function write Write all data member variables to the database.
     */
    public void Write(bool setDirty = true)
    {
        // With the default setDirty of true the saved row is flagged for upload.
        Database.Save(new DatabaseRecord(this, setDirty));
    }

    /**
     * @function delete Deletes this data object from the database.
     */
    public void Delete()
    {
        // Matches on both model and reference, so other instances of the same type are kept.
        Database.Delete<DatabaseRecord>(
          new[] { MODEL, REFERENCE },
          new string[] { SQLiteModelNameAttribute.GetName(this), Reference }
        );
    }

    private static DatabaseRecord ReadRecord(string model, string reference)
    {
        var reader = Database.ReadRecord<DatabaseRecord>(
          new[] { MODEL, REFERENCE },
          new string[] { model, reference }
        );
        // Only the first matching row is returned; the reader is closed on both paths.
        if (!reader.Read())
        {
            reader.Close();
            return null;
        }
        var record = Database.ReadRow<DatabaseRecord>(reader);
        reader.Close();

        return record;
    }

    [SQLiteTableName("player_data")]
    private class DatabaseRecord
    {
        [SQLiteColumnName("reference")]
        public readonly string Reference;

        [SQLiteColumnName("model")]
        public readonly string Model;

        [SQLiteColumnName("json")]
        public readonly string Json;

        [SQLiteColumnName("dirty")]
        public bool IsDirty { get; set; }

        public DatabaseRecord() { }
        /// <summary>
        /// Json holds every serialized member of the object; Reference is skipped there and kept in
        /// its own column.
        /// </summary>
        public DatabaseRecord(PlayerData data, bool setDirty = true)
        {
            Reference = data.Reference;
            this.Model = SQLiteModelNameAttribute.GetName(data);
            Json = JsonMapper.ToJson(data);
            IsDirty = setDirty;
        }

        public DatabaseRecord(string model, string reference, string json)
        {
            this.Model = model;
            Json = json;
            Reference = reference;
        }

        /// <summary>
        /// Returns default(T), null for PlayerData types, when both attempts fail; callers treat
        /// that as a missing record.
        /// </summary>
        public T DeserializeData<T>()
        {
            try
            {
                return JsonMapper.ToObject<T>(Json);
            }
            catch (JsonException e)
            {
                string patchedJson = Json;
                // Replaces non-finite literals the parser rejects; a value written as "Infinity.0"
                // is read back as 1.0.
                if (patchedJson.Contains("Infinity.0"))
                {
                    patchedJson = patchedJson.Replace("Infinity.0", "1.0");
                }
                if (patchedJson.Contains("-Infinity.0"))
                {
                    patchedJson = patchedJson.Replace("-Infinity.0", "-1.0");
                }
                if (patchedJson.Contains("NaN.0"))
                {
                    patchedJson = patchedJson.Replace("NaN.0", "1.0");
                }

                try
                {
                    var result = JsonMapper.ToObject<T>(patchedJson);

                    // The final true records that the data was recovered by patching.
                    MillionaireLogger.Instance.FailedPlayerDataDeserialization(Reference, e.Message, true);

                    return result;
                }
                catch (JsonException e2)
                {
                    MillionaireLogger.Instance.FailedPlayerDataDeserialization(Reference, e2.Message, false);
                    Log.Exception("json", e2.Message);
                    return default(T);
                }
            }
        }
    }
}
