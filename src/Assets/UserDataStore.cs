/*
 * Stores player key-value settings as strings keyed by reference, with typed getters that parse
 * them back. Load brings up the player item and level stores and the database, then Replace fills
 * the dictionary from stored records. Set turns any value into text with ToString and writes it
 * through. Each typed getter reads the stored text, or for a missing key the default's ToString,
 * and throws when the key is missing with no default or when the text does not parse.
 */
using System;
using Ninja.Data;
using System.Collections.Generic;
using Model;
using VelrilixServices.LitJson;

public static class UserDataStore
{
    private static Dictionary<string, UserData> userData;
    public static  bool                         Loaded { get; private set; }

    public static void Unload()
    {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) {return;}
        // Loaded is set before loading finishes, so a failed load still leaves the store marked
        // loaded.
        Loaded = true;

        PlayerItemStore.Load();
        LevelStore.Load();
        Database.Load();

        Replace( PlayerData.ReadAllFromDB<Model.UserData>() );
    }

    public static void Set(string reference, object value, bool setDirty = true)
    {  
        UserData data;

        if (userData.ContainsKey(reference))
        {
            data = userData[reference];
            // Values are kept as text. For example, Set(key, true) stores "True", which GetBool
            // parses back.
            data.Value = value.ToString();
        }
        else
        {
            data = new Model.UserData(reference, value.ToString());
            userData.Add(reference, data);
        }

        data.Write(setDirty);
    }

    public static IEnumerable<string> AllKeys()
    {
        return userData.Keys;
    }

    public static long GetLong(string key, object defaultValue = null)
    {
        long result;
        // A missing key with a default parses the default's text, so GetLong(key, 5) on a missing
        // key returns 5.
        bool success = long.TryParse(TryGetValue(key, defaultValue), out result);
        if (!success)
        {
            throw new Exception("The key '" + key + "' was not parseable as a long");
        }

        return result;
    }
    
    public static int GetInt(string key, object defaultValue = null)
    {
        int result;
        // int.TryParse rejects text such as "3.5" or numbers outside int's range, and either case
        // then throws.
        bool success = int.TryParse( TryGetValue(key, defaultValue), out result);
        if (!success)
        {
            throw new Exception("The key '" + key + "' was not parseable as an int");
        }

        return result;
    }
    
    public static float GetFloat(string key, object defaultValue = null)
    {
        float result;
        bool success = float.TryParse( TryGetValue(key, defaultValue), out result);
        if (!success)
        {
            throw new Exception("The key '" + key + "' was not parseable as a float");
        }

        return result;
    }

    public static bool GetBool(string key, object defaultValue = null)
    {
        bool result;
        bool success = bool.TryParse( TryGetValue(key, defaultValue), out result);
        if (!success)
        {
            throw new Exception("The key '" + key + "' was not parseable as a bool");
        }

        return result;
    }

    public static DateTime GetDateTime(string key, object defaultValue = null)
    {
        if (defaultValue == null)
        {
            // A null default becomes an empty DateTime, so a missing key is parsed from that
            // value's text rather than throwing.
            defaultValue = new DateTime();
        }

        DateTime result;
        bool success = DateTime.TryParse(TryGetValue(key, defaultValue), out result);
        if (!success)
        {
            throw new Exception("The key '" + key + "' was not parseable as a DateTime");
        }

        return result;
    }

    public static T GetObject<T>(string key, T defaultValue = default(T))
    {
        T result = default(T);

        try 
        { 
            // The stored text is read as JSON. Any failure, including a missing key, returns
            // defaultValue instead of throwing.
            result = JsonMapper.ToObject<T>(userData[key].Value);
        }
        catch
        {
            result = defaultValue;
        }

        return result;
    }

    public static string GetString(string key, object defaultValue = null)
    {
        return TryGetValue(key, defaultValue);
    }

    public static bool Exists(string key)
    {
        return userData.ContainsKey(key);
    }
   
    public static void Delete(string key)
    {
        if (userData.ContainsKey(key))
        {
            // Deletes the persisted record as well as the cached entry. Unknown keys are ignored.
            userData[key].Delete();
            userData.Remove(key);
        }
    }

    public static void Replace(List<UserData> newData) 
    { 
        userData = new Dictionary<string, UserData>();
        foreach(UserData aData in newData)
        {
            // Add throws ArgumentException when two records share a reference.
            userData.Add(aData.Reference, aData);
        }
    }   

    private static string TryGetValue(string key, object defaultValue = null)
    {                     
        if (userData.ContainsKey(key))
        {
            return userData[key].Value;
        } 
        else 
        {
            if (defaultValue != null)
            {
                return defaultValue.ToString();
            }                

            // Reached only when the key is missing and no default was given. Every typed getter
            // except GetObject comes through here.
            throw new Exception("The user data key '" + key + "' was not found");
        }
    }
}
