/*
 * Extension methods that let any IAssetBundleUser find, load or download its asset bundle through
 * AssetBundleManager. A bundle is usable only with a name and a positive version.
 * DownloadOrLoadAssetBundle checks whether work is needed, then starts a load or download only
 * when the bundle is not loaded.
 */
using UnityEngine;
using AssetBundles;
using Model;


public static class IAssetBundleUserExtensions
{
	public static T GetAsset<T>(this IAssetBundleUser user, string assetName) where T : Object
	{
		return AssetBundleManager.LoadAsset<T>(user.AssetBundleName, assetName);
	}

	public static string AssetBundleUrl(this IAssetBundleUser user)
	{
		// Without a name or with a version of zero or less there is no URL to build, so callers
		// get null.
		if (string.IsNullOrEmpty(user.AssetBundleName) || user.AssetBundleVersion <= 0)
		{
			return null;
		}
		var metadata = new AssetBundleMetadata(user.AssetBundleName, user.AssetBundleVersion, false);
		return metadata.Url;
	}

	public static bool AssetBundleExists(this IAssetBundleUser user)
	{
		return user.AssetBundleName != null && user.AssetBundleVersion > 0;
	}

	public static bool AssetBundleNeedsToDownloadOrLoad(this IAssetBundleUser user)
	{
		var abExists = AssetBundleExists(user);
		var state = AssetBundleState.Notloaded;
		if(abExists){
			state = AssetBundleManager.GetAssetBundleState(user.AssetBundleName);
		}
		// A user without a bundle never needs a download, whatever state the manager reports.
		return abExists && state != AssetBundleState.Ready;
	}

	public static void LoadAssetBundle(this IAssetBundleUser user, UnityEngine.Events.UnityAction onComplete = null)
	{
		DownloadOrLoadAssetBundle(user, true, onComplete);
	}

	public static void DownloadOrLoadAssetBundle(this IAssetBundleUser user, bool onlyLoad = false, UnityEngine.Events.UnityAction onComplete = null)
	{
		if (!user.AssetBundleNeedsToDownloadOrLoad())
		{
			// The callback runs right away when the bundle is already Ready or the user has no
			// bundle.
			onComplete.SafeInvoke();
			return;
		}

		var state = AssetBundleManager.GetAssetBundleState(user.AssetBundleName);

		if(state == AssetBundleState.Notloaded){
			// In load-only mode a bundle that is not yet downloaded is left alone, and onComplete
			// is not invoked at all.
			if (onlyLoad && !AssetBundleManager.Downloaded(user.AssetBundleUrl(), user.AssetBundleVersion))
			{
				return;
			}

			AssetBundleManager.LoadOrDownloadAssetBundle(user.AssetBundleName, user.AssetBundleUrl(), user.AssetBundleVersion, onComplete);
		}else{
			// Any state other than Notloaded and Ready reaches here, and the callback runs at once
			// without waiting for that bundle.
			onComplete.SafeInvoke();
		}

	}
}
