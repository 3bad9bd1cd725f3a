using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace AssetBundles
{
	/// <summary>
	/// Wraps either a pending asynchronous load or an asset that is already known, which may be
	/// null.
	/// </summary>
	public class AssetBundleAssetRequest
	{
		private readonly Object asset;
		private readonly AssetBundleRequest request;

		internal AssetBundleAssetRequest(AssetBundleRequest request)
		{
			this.request = request;
		}

		internal AssetBundleAssetRequest(Object asset)
		{
			this.asset = asset;
		}

		/// <summary>
		/// For a request-backed instance this stays null until the request finishes, because the
		/// asset field is never set in that case.
		/// </summary>
		public Object Asset { get { return request != null && request.isDone ? request.asset : asset; } }

		/// <summary>
		/// An instance without a request counts as done at once, including the null-asset result
		/// for bundles that are not ready.
		/// </summary>
		public bool IsDone { get { return request == null || request.isDone; } }
	}

	/// <summary>
	/// This is a struct, so a value read from the dictionary is a copy and must be written back
	/// after any change.
	/// </summary>
	internal struct AssetBundleEntry
	{
		public AssetBundle bundle;
		public AssetBundleState state;

		public AssetBundleEntry(AssetBundle bundle, AssetBundleState state)
		{
			this.bundle = bundle;
			this.state = state;
		}
	}

	public static class AssetBundleManager
	{
		/// <summary>
		/// Initializes the asset bundle manager, setting the expiration time and maximum cache sizer which will determine the max size of 
		/// Downloaded asset bundles it will store before automatically discarding older ones. Additionally, any local-only asset bundles 
		/// which are in the AssetBundleMetadataStore and have IncludeInBuild == true will be loaded.
		/// </summary>
		/// <param name="bundleExpiryTime">The expiration time (in seconds, <= 0 = never expire).</param>
		/// <param name="maxCacheSize">The maximum cache size (in bytes, < 0 = use default max size).</param>
		public static void Initialize(MonoBehaviour coroutineManager, int bundleExpiryTime = -1, int maxCacheSize = -1)
		{
			// Normally, Unity will cache your Asset Bundle for the lifetime of the game.
			// This will clear out bundles that haven't been used for X amount of time and keep them under a certain cache size.
			if (bundleExpiryTime >= 0)
			{
				Caching.expirationDelay = bundleExpiryTime;
			}

			if (maxCacheSize >= 0)
			{
				Caching.maximumAvailableDiskSpace = (long)maxCacheSize;
			}

			// Must be set before LoadOrDownloadAssetBundle runs, because downloads are started as
			// coroutines on it.
			AssetBundleManager.coroutineManager = coroutineManager;

			AssetBundleMetadataStore.Load();

			foreach (AssetBundleMetadata entry in AssetBundleMetadataStore.IncludedInBuild())
			{
				LoadLocalAssetBundle(entry.Name);
			}
		}

		/// <summary>
		/// Gets the current state of the asset bundle with the given name.
		/// </summary>
		/// <param name="assetBundleName">Name of the asset bundle.</param>
		public static AssetBundleState GetAssetBundleState(string assetBundleName)
		{
			AssetBundleEntry assetEntry;

			// Unknown names read as Notloaded. Failed downloads remove their entry, so they read
			// as Notloaded too.
			return assetBundles.TryGetValue(assetBundleName, out assetEntry) ? assetEntry.state : AssetBundleState.Notloaded;
		}

		/// <summary>
		/// Whether the specified asset bundle version has been downloaded.
		/// </summary>
		/// <param name="assetBundleURL">Asset bundle URL.</param>
		/// <param name="version">Asset bundle version.</param>
		public static bool Downloaded(string assetBundleURL, int version)
		{
			return Caching.IsVersionCached(assetBundleURL, version);
		}

		/// <summary>
		/// Loads the specified asset bundle if it is already included in the build. Otherwise, downloads it from the internet.
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetBundleURL">Asset bundle URL.</param>
		public static AssetBundleState LoadOrDownloadAssetBundle(string assetBundleName, string assetBundleURL, int version, UnityAction onComplete = null)
		{
			AssetBundleEntry assetEntry;
			// Entries exist while a download is running, so onComplete can fire here before the
			// bundle is Ready. Callers should check the returned state.
			if (assetBundles.TryGetValue(assetBundleName, out assetEntry))
			{
				onComplete.SafeInvoke();
				return assetEntry.state;
			}

			AssetBundleState state = Downloaded(assetBundleURL, version) ? AssetBundleState.Downloaded : AssetBundleState.Downloading;
			// The entry is added before the coroutine starts, so repeat calls during a download do
			// not start a second one.
			assetBundles.Add(assetBundleName, new AssetBundleEntry(null, state));

			coroutineManager.StartCoroutine(GetAssetBundle(assetBundleName, assetBundleURL, version, onComplete));

			return state;
		}

		/// <summary>
		/// Unloads the specified asset bundle. Make sure to unload the bundle before you try to load it again (loading is still in progress or finished).
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="unloadAllAssets">Whether or not to unload all assets loaded from this asset bundle.</param>
		public static void UnloadAssetBundle(string assetBundleName, bool unloadAllAssets = false)
		{
			AssetBundleEntry assetEntry;
			// Only Ready bundles are unloaded. Entries still downloading stay, and their coroutine
			// still writes the result.
			if (!assetBundles.TryGetValue(assetBundleName, out assetEntry) || assetEntry.state != AssetBundleState.Ready)
			{
				return;
			}

			assetEntry.bundle.Unload(unloadAllAssets);
			assetBundles.Remove(assetBundleName);
		}

		/// <summary>
		/// Loads an asset.
		/// </summary>
		/// <returns>The asset.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <typeparam name="T">The asset type.</typeparam>
		public static T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
		{
			AssetBundleEntry assetEntry;
			// Returns null instead of throwing for unknown bundles, bundles still loading, or
			// bundles with no handle.
			if (!assetBundles.TryGetValue(assetBundleName, out assetEntry) || assetEntry.state != AssetBundleState.Ready || assetEntry.bundle == null)
			{
				return null;
			}

			return assetEntry.bundle.LoadAsset<T>(assetName);
		}

		/// <summary>
		/// Asynchronously loads an asset.
		/// </summary>
		/// <returns>An asset request.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <param name="type">The asset type.</param>
		public static AssetBundleAssetRequest LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
		{
			AssetBundleEntry assetEntry;
			if (!assetBundles.TryGetValue(assetBundleName, out assetEntry) || assetEntry.state != AssetBundleState.Ready || assetEntry.bundle == null)
			{
				// The cast selects the asset constructor, so the request reports done at once with
				// a null Asset.
				return new AssetBundleAssetRequest((Object)null);
			}

			return new AssetBundleAssetRequest(assetEntry.bundle.LoadAssetAsync(assetName, type));
		}

		/// <summary>
		/// Loads an asset bundle that can be found in the StreamingAssets/AssetBundles folder.
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		static AssetBundleState LoadLocalAssetBundle(string assetBundleName)
		{
			// Make sure this asset bundle hasn't already been loaded.
			if (assetBundles.ContainsKey(assetBundleName))
			{
				return AssetBundleState.Ready;
			}

			// Load Asset from StreamingAssets folder.
			string assetUrl = GetStreamingAssetsPath() + assetBundleName;
			AssetBundle bundle = AssetBundle.LoadFromFile(assetUrl);
			// LoadFromFile yields null when the file cannot be loaded. Nothing is recorded in that
			// case, so a later call tries again.
			if (bundle != null)
			{
				assetBundles.Add(assetBundleName, new AssetBundleEntry(bundle, AssetBundleState.Ready));
				return AssetBundleState.Ready;
			}

			return AssetBundleState.Notloaded;
		}

		/// <summary>
		/// Downloads (and caches) the asset bundle from the specified URL as a coroutine.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetBundleURL">Asset bundle URL.</param>
		/// <param name="version">Asset bundle version (Using a new version will force the asset bundle to be downloaded again).</param>
		static IEnumerator GetAssetBundle(string assetBundleName, string assetBundleURL, int version, UnityAction onComplete)
		{
			// Needs to be and 'unsigned int' (uint) 
			UnityWebRequest request = UnityWebRequest.GetAssetBundle(assetBundleURL, (uint)version, 0);
			// The version is the cache key, so a new version forces a fresh download. A CRC of 0
			// skips the CRC check.
			yield return request.SendWebRequest();
			AssetBundle bundle = request.isNetworkError ? null : DownloadHandlerAssetBundle.GetContent(request);

			// This uses the UnityEngine.Object bool conversion, which is false both for null and
			// for a destroyed bundle.
			if (bundle)
			{
				// The entry added by LoadOrDownloadAssetBundle is still present here, because
				// UnloadAssetBundle leaves non-Ready entries alone.
				AssetBundleEntry assetEntry = assetBundles[assetBundleName];
				assetEntry.state = AssetBundleState.Ready;
				assetEntry.bundle = bundle;
                // Writing the copy back is required; otherwise the dictionary keeps the old
                // Downloading or Downloaded state.
                assetBundles[assetBundleName] = assetEntry;
            }
			else
			{
				// Removing the entry on failure lets a later LoadOrDownloadAssetBundle call retry.
				assetBundles.Remove(assetBundleName);
			}

			// Runs after both success and failure. Use GetAssetBundleState to tell which one
			// happened.
			onComplete.SafeInvoke();
		}

		/// <summary>
		/// Retrieves the local StreamingAssets/AssetBundles folder.
		/// </summary>
		/// <returns>The StreamingAssets/AssetBundles folder where local asset bundles can be found.</returns>
		static string GetStreamingAssetsPath()
		{
			if (Application.isEditor)
			{
				// In the editor, bundles are read from the project folder, with Windows
				// backslashes turned into forward slashes.
				return System.Environment.CurrentDirectory.Replace("\\", "/") + "/Assets/StreamingAssets/AssetBundles/";
			}
			else
			{
				// Use the build output folder directly.
				return Application.streamingAssetsPath + "/AssetBundles/";
			}
		}

		private static UnityEngine.MonoBehaviour coroutineManager;

		/// <summary>
		/// Keyed by bundle name. Holds entries in every state, not only bundles that are loaded.
		/// </summary>
		private static Dictionary<string, AssetBundleEntry> assetBundles = new Dictionary<string, AssetBundleEntry>();
	}
}
