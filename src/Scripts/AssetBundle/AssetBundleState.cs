namespace AssetBundles
{
	// Where an asset bundle is: not loaded, being downloaded, downloaded (in the cache), or loaded and ready for use.
	public enum AssetBundleState
	{
		Notloaded,
		Downloading,
		Downloaded,
		Ready
	}
}
