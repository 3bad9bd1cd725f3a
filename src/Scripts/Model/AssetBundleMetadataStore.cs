/*
 * Keeps an in-memory, name-keyed index of asset bundle metadata parsed from a JSON text asset in
 * Resources, and serves sorted lists and single lookups from it. Load must run before All,
 * IncludedInBuild, Get or Add, because the dictionary stays null until then. A second Load is
 * skipped unless forced, and a forced reload builds a new dictionary, dropping any entries added
 * through Add.
 */
using System;
using System.Collections.Generic;
using Model;
using VelrilixServices.LitJson;
using UnityEngine;

public static class AssetBundleMetadataStore
{
    public const string METADATA_RESOURCES_PATH = "Data/asset_bundle_metadata";

    public static bool Loaded { get; private set; }

    /// <summary>
    /// Unloads all asset bundle metadata from memory.
    /// </summary>
    public static void Unload()
    {
        // Only clears the flag; the dictionary stays in memory until the next Load parses the file
        // again and replaces it.
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force)
        {
            return;
        }

        TextAsset metadataFile = Resources.Load(METADATA_RESOURCES_PATH) as TextAsset;
        if (metadataFile == null)
        {
            throw new Exception("Failed to load: " + METADATA_RESOURCES_PATH);
        }

        AssetBundleMetadata[] metadataArray = JsonMapper.ToObject<AssetBundleMetadata[]>(metadataFile.text);

        assetBundleMetadata = new Dictionary<string, AssetBundleMetadata>();
        foreach (AssetBundleMetadata metadata in metadataArray)
        {
            // Dictionary.Add throws on a repeated Name or on a null Name, so every entry in the
            // file needs a distinct, non-null name.
            assetBundleMetadata.Add(metadata.Name, metadata);
        }

        // The parsed objects are kept in the dictionary, so the text asset can be released right
        // after parsing.
        Resources.UnloadAsset(metadataFile);

        Loaded = true;
    }

    public static List<AssetBundleMetadata> All()
    {
        List<AssetBundleMetadata> metadataList = new List<AssetBundleMetadata>();

        // Values are copied out of the dictionary, whose enumeration order is not defined, and
        // then sorted by Name with string.CompareTo.
        foreach (AssetBundleMetadata metadata in assetBundleMetadata.Values)
        {
            metadataList.Add(metadata);
        }

        //For consistency
        metadataList.Sort((metadata1, metadata2) => metadata1.Name.CompareTo(metadata2.Name));

        return metadataList;
    }

    public static List<AssetBundleMetadata> IncludedInBuild()
    {
        List<AssetBundleMetadata> allBundles = All();
        List<AssetBundleMetadata> localBundles = new List<AssetBundleMetadata>();

        foreach (AssetBundleMetadata assetBundleEntry in allBundles)
        {
            if (!assetBundleEntry.IncludeInBuild)
            {
                continue;
            }

            localBundles.Add(assetBundleEntry);
        }

        return localBundles;
    }

    public static AssetBundleMetadata Get(string assetBundleName)
    {
        // A null name and an unknown name both return null, where the indexer alone would throw.
        if (assetBundleName == null || !assetBundleMetadata.ContainsKey(assetBundleName))
        {
            return null;
        }

        return assetBundleMetadata[assetBundleName];
    }

    public static void Add(AssetBundleMetadata assetBundle)
    {
        // Throws if the name is already present, including names loaded from the file.
        assetBundleMetadata.Add(assetBundle.Name, assetBundle);
    }

    private static Dictionary<string, AssetBundleMetadata> assetBundleMetadata;
}
