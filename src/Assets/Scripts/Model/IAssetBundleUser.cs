namespace Model
{
	// Content whose art comes in an asset bundle: the bundle's name and version (a version above 0 means it has one).
	public interface IAssetBundleUser
	{
		string AssetBundleName { get; set; }
		int AssetBundleVersion { get; set; }
	}
}
