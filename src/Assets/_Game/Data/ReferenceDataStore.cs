/*
 * Keeps the game's reference data. Load decides whether to copy the refData asset shipped in
 * Resources over the local refData.json, then parses that file into RefData. SaveNewData writes
 * JSON to the same path and marks an update pending, and Load clears that mark after reading the
 * file back. PlayerPrefs remember the app version and git revision whose shipped data was last
 * copied, so a newer build replaces the older local data once. The alias helpers use reflection
 * over ReferenceData's JsonAlias fields to list the depots and to fetch one by its JSON name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using VelrilixServices;
using VelrilixServices.LitJson;
using Model;

/// <summary>
/// Singleton that helps parse information from the refData Json that was downloaded by the updater.
/// </summary>
public static class ReferenceDataStore
{
    /// <summary>
    /// Load, SaveNewData and Delete all act on this one file under persistentDataPath.
    /// </summary>
    public static readonly string RefDataPath = Path.Combine( Application.persistentDataPath, "refData.json" );

    public const string KEEP_LOCAL_DATA = "keep_local_data";

    public const bool FETCH_ALL_LANGUAGES = true;

    // Used to keep track of the latest version of the app with a compatible refData.json shipped
    private const string LAST_SHIPPED_VERSION_LOADED = "last_shipped_refdata_loaded";

    private const string LAST_SHIPPED_HASH_LOADED = "last_shipped_refdata_hash_loaded";

    /// <summary>
    /// Set by Load. Unload only clears this flag, so the next Load reparses the file, while RefData
    /// keeps the old object until then.
    /// </summary>
    public static bool Loaded
    {
        get;private set;
    }

    /// <summary>
    /// True after SaveNewData writes a file; Load resets it to false once it has parsed the file.
    /// </summary>
    public static bool UpdatePending
    {
        get;private set;
    }

    public static ReferenceData RefData
    {
        get;private set;
    }

    public static void Unload()
    {
        Loaded = false;
    }

    /// <summary>
    /// With force set, it reparses even when already loaded. Version(string) needs at least
    /// major.minor, so Application.version and the stored values must have that form.
    /// </summary>
    public static void Load( bool force = false )
    {
        if( Loaded && !force )
        {
            return;
        }

        // If the played version has changed, or the file doesn't exist, load the file shipped with the app
        Version programVersion = new Version( Application.version );
        Version shippedVersion = new Version( PlayerPrefs.GetString( LAST_SHIPPED_VERSION_LOADED, "0.0" ) );
        // For example, stored "1.2" and app "1.3" count as an upgrade; a lower app version does
        // not.
        bool versionUpgrade = programVersion > shippedVersion;

        string programRevision = BuildSettings.GitRevision;
        string shippedRevision = PlayerPrefs.GetString( LAST_SHIPPED_HASH_LOADED, "0" );
        // Only a build with the same version but a different revision counts here, such as 1.3
        // rebuilt from another commit.
        bool revisionChange = programVersion == shippedVersion && programRevision != shippedRevision;
        // A missing file always forces the shipped copy, even while an update is pending.
        if( (!UpdatePending && ( versionUpgrade || revisionChange )) || !File.Exists( RefDataPath ) )
        {
            var refDataFile = Resources.Load( "refData" ) as TextAsset;
            RefData = JsonMapper.ToObject<ReferenceData>( refDataFile.text );
            // Writes the shipped JSON to RefDataPath, which the read below then parses, and sets
            // UpdatePending.
            SaveNewData( refDataFile.text, true );
            PlayerPrefs.DeleteKey( "refdata_checksum" );
            PlayerPrefs.SetString( LAST_SHIPPED_VERSION_LOADED, Application.version );
            PlayerPrefs.SetString( LAST_SHIPPED_HASH_LOADED, BuildSettings.GitRevision );
            Resources.UnloadAsset( refDataFile );
        }
        // Then load the data from its designated location
        var jsonString = File.ReadAllText( RefDataPath );
        // Parses whichever file is now on disk, either the shipped copy or a downloaded update.
        RefData = JsonMapper.ToObject<ReferenceData>( jsonString );

        // Don't override a pending update, this way the player can quit and relaunch the app without losing his data
        UpdatePending = false;

        Loaded = true;
    }

    public static void SaveNewData( string jsonString, bool local = false )
    {
        File.WriteAllText( RefDataPath, jsonString );
        FileSystem.SetNoBackupFlag( RefDataPath );

        UpdatePending = true;
    }

    /// <summary>
    /// Returns false when no file exists. Clearing the version key makes the next Load copy the
    /// shipped data again.
    /// </summary>
    public static bool Delete()
    {
        if( File.Exists( RefDataPath ) )
        {
            File.Delete( RefDataPath );
            PlayerPrefs.DeleteKey( LAST_SHIPPED_VERSION_LOADED );

            return true;
        }

        return false;
    }

    /// <summary>
    /// Gathers every JsonAlias alias on ReferenceData's public fields, in reflection order; fields
    /// without the attribute add nothing.
    /// </summary>
    public static List<string> GetDepotReferences()
    {
        List<string> depots = new List<string>();
        foreach( var property in typeof( ReferenceData ).GetFields() )
        {
            property.GetCustomAttributes( typeof( JsonAlias ), false ).ForEach( attribute =>
                {
                    var alias = ((JsonAlias)attribute).Alias;
                    depots.Add( alias );
                } );
        }

        return depots;
    }

    /// <summary>
    /// Searches ReferenceData's fields whatever S is, and compares only the first JsonAlias on each
    /// field. Returns default(T) when no alias matches; the cast throws if the matched field is not
    /// of type T.
    /// </summary>
    public static T GetPropertyValueByJsonAlias<T,S>( S obj, string alias )
    {
        System.Type type = typeof(S);
        foreach( var property in typeof( ReferenceData ).GetFields() )
        {
            object[] attributes = property.GetCustomAttributes( typeof( JsonAlias ), false );
            if( attributes.Length > 0 && ((JsonAlias)attributes[0]).Alias == alias )
            {
                return (T)property.GetValue( obj );
            }
        }

        return default(T);
    }

    public static ReferenceDepot<T> GetDepotByJsonAlias<T>( string alias )
    {
        // RefData must already be set by Load; an unknown alias yields null.
        return GetPropertyValueByJsonAlias<ReferenceDepot<T>,ReferenceData>( RefData, alias );
    }
}
