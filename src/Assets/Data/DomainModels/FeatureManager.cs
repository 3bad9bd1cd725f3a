/*
 * Tracks which features the player has already been introduced to, persisted as a
 * reference-to-flag map, and combines that with FeatureStore availability. GetUnlockedFeatures
 * yields the features that are available, marked IntroduceWithModal and not yet introduced; once
 * SetAsIntroduced records a feature, it drops out of that list.
 */
using System.Collections.Generic;
using Model;
using VelrilixServices.LitJson;
using SQLite;

public static class FeatureManager
{
	public const string GOALS = "goals";
	public const string LEAGUES = "leagues";
	public const string AD_THEATRE = "ad_theatre";
	
	public static bool Loaded { get; private set; }

	static PlayerDataDictionary<string, bool> unlockedFeatures;

	public static void Load(bool force = false)
	{
		if (Loaded && !force)
		{
			return;
		}
		unlockedFeatures = PlayerData.Read<PlayerDataDictionary<string, bool>>("unlocked_features", new PlayerDataDictionary<string, bool>("unlocked_features"));
		Loaded = true;
	}

	public static void Unload()
	{
		Loaded = false;
	}

	public static bool Introduced(string reference)
	{
		// A missing key and a stored false both count as not introduced.
		return unlockedFeatures.ContainsKey(reference) && unlockedFeatures[reference];
	}

	public static void SetAsIntroduced(string reference)
	{
		unlockedFeatures[reference] = true;
		unlockedFeatures.Write();
	}

	public static bool IsAvailable(string reference)
	{
		return FeatureStore.Get(reference).Available;
	}

	public static bool IsUnavailable(string reference)
	{
		return !IsAvailable(reference);
	}

	public static List<Feature> GetUnlockedFeatures()
	{
		return FeatureStore.All(feature => feature.Available && feature.IntroduceWithModal && !Introduced(feature.Reference));
	}
}
