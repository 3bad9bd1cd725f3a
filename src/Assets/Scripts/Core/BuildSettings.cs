/*
 * Stores build-wide settings in a single ScriptableObject asset, loaded lazily and reached only
 * through static members. Setters write a field and mark the asset dirty only when the value
 * actually changes. The environment list works by name: activating one name deactivates every
 * other entry, and lookups return the first active entry.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

public class BuildSettings : ScriptableObject
{
    private const string BuildSettingsAssetName = "BuildSettings";
    private const string BuildSettingsPath = "Assets/Resources";
    private const string BuildSettingsAssetExtension = ".asset";

    private static BuildSettings instance;

    [SerializeField]
    private string appleId;
    [SerializeField]
    private string gitRevision;
    [SerializeField]
    private string iTunesAffiliateToken;
    [SerializeField]
    private List<Environment> environments = new List<Environment>();

    public static string AppleId
    {
        get { return Instance.appleId; }
        set
        {
            if (Instance.appleId != value)
            {
                Instance.appleId = value;
                MarkAsDirty();
            }
        }
    }

    public static string GitRevision
    {
        // A null or empty revision reads as "Unknown", so callers never get an empty string from
        // here.
        get { return string.IsNullOrEmpty(Instance.gitRevision) ? "Unknown" : Instance.gitRevision; }
        set
        {
            if (Instance.gitRevision != value)
            {
                Instance.gitRevision = value;
                MarkAsDirty();
            }
        }
    }

    public static string ItunesAffiliateToken
    {
        get { return Instance.iTunesAffiliateToken; }
        set
        {
            if (Instance.iTunesAffiliateToken != value)
            {
                Instance.iTunesAffiliateToken = value;
                MarkAsDirty();
            }
        }
    }

    public static List<Environment> Environments
    {
        get { return Instance.environments; }
    }

    /// <summary>
    /// Loads the asset named "BuildSettings" from a Resources folder on first access. If it is not
    /// found, a new in-memory instance is created instead, and that instance is cached and reused.
    /// </summary>
    private static BuildSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<BuildSettings>(BuildSettingsAssetName);
                if (instance == null)
                {
                    instance = CreateInstance<BuildSettings>();
                    CreateAsset();
                }
            }

            return instance;
        }
    }

    public static void AddNewEnvironment()
    {
        Instance.environments.Add(new Environment());
        MarkAsDirty();
    }

    /// <summary>
    /// Example: after SetActiveEnvironment("Dev") on [Dev, Prod], only Dev remains. If no name
    /// matched, every entry is inactive and the list becomes empty.
    /// </summary>
    public static void RemoveInactiveEnvironments()
    {
        Instance.environments.RemoveAll(environment => !environment.Active);
    }

    /// <summary>
    /// Every entry whose name matches is set active, so duplicate names all end up active. Returns
    /// false when no entry matched, and in that case every environment is now inactive.
    /// </summary>
    public static bool SetActiveEnvironment(string environmentName)
    {
        var environmentExists = false;
        foreach (var environment in Instance.environments)
        {
            if (environment.Name == environmentName)
            {
                environmentExists = true;
                environment.Active = true;
            }
            else
            {
                environment.Active = false;
            }
        }

        return environmentExists;
    }

    /// <summary>
    /// Returns the first active entry in list order, or null when none is active.
    /// </summary>
    public static Environment GetActiveEnvironment()
    {
        return Instance.environments.Find(environment => environment.Active);
    }

    public static void MarkAsDirty()
    {
    }

    private static void CreateAsset()
    {
    }
}
