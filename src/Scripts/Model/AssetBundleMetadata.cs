/*
 * Describes one asset bundle as read from JSON, and builds its download URL from a base URL
 * setting, the fixed Android platform, the bundle name and its version.
 */
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
	public class AssetBundleMetadata
	{
		public AssetBundleMetadata()
		{
		}

		public AssetBundleMetadata(string name, int version, bool includeInBuild = false)
		{
			Name = name;
			Version = version;
			IncludeInBuild = includeInBuild;
		}

		[JsonAlias("name", false)]
		public string Name { get; set; }
		[JsonAlias("path", false)]
		public string Path { get; set; }
		[JsonAlias("version", false)]
		public int Version { get; set; }
		[JsonAlias("include_in_build", false)]
		public bool IncludeInBuild { get; set; }

		[JsonIgnore]
		public string Platform { get { return "Android"; } }

		[JsonIgnore]
		public string Url
		{
			get
			{
				string assetBundleBaseUrl = SettingsStore.GetString("asset_bundle_base_url").TrimEnd('/');

				// TrimEnd keeps the joined path from getting a doubled slash; for name "levels" at
				// version 3 this gives the base followed by "/Android/levels/v3/levels".
				return assetBundleBaseUrl + "/" + Platform + "/" + Name + "/v" + Version + "/" + Name;
			}
		}

		[JsonIgnore]
		public string ManifestUrl { get { return Url + ".manifest"; } }
	}
}
