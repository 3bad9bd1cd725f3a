/*
 * Wraps one named asset bundle. IsReady asks the bundle manager for its state unless the debug
 * flag forces false, UpdateState loads or downloads at the version read from settings, and
 * GetAsset loads by name.
 */
using AssetBundles;
using Model;
using UnityEngine.Events;

public static class TempAssetBundle
{
	const string BUNDLE_NAME = "temp_assets";

	public static bool DebugForceNotReady { get; set; }

	public static bool IsReady { get { return !DebugForceNotReady && AssetBundleManager.GetAssetBundleState(BUNDLE_NAME) == AssetBundleState.Ready; } }

	/// <summary>
	/// When the bundle is already ready nothing runs, so onComplete is not invoked in that case.
	/// </summary>
	public static void UpdateState(UnityAction onComplete = null)
	{
		if (!IsReady)
		{
			int version = SettingsStore.GetInt("temp_asset_bundle_version");
			AssetBundles.AssetBundleManager.LoadOrDownloadAssetBundle(BUNDLE_NAME, new AssetBundleMetadata(BUNDLE_NAME, version).Url, version, onComplete);
		}
	}

	public static T GetAsset<T>(string name) where T : UnityEngine.Object
	{
		return AssetBundleManager.LoadAsset<T>(BUNDLE_NAME, name);
	}
}
