/*
 * Indexes Stage records by Reference and answers progression questions over the campaign stages,
 * those with IsCampaignStage set. CampaignStages is built lazily from entries and cleared whenever
 * AddFromList replaces them. The unlock queries walk CampaignStages in its stored order and stop
 * at the first stage whose UnlockLevel exceeds the level, so they rely on that list rising by
 * UnlockLevel. LevelStore converts between XP and levels.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

public static class StageStore
{
	private static Dictionary<string, Stage> entries;
	private static bool loaded;

	public static void Unload()
	{
		loaded = false;
	}

	public static void Load(bool force = false)
	{
		if (loaded && !force) return;

		ReferenceDataStore.Load(force);
		AddFromList(ReferenceDataStore.RefData.Stage.All());
		loaded = true;
	}

	public static Stage Get(string reference)
	{
		if (reference == null) return null;

		Stage entry;
		entries.TryGetValue(reference, out entry);
		return entry;
	}

	public static Stage Find(Predicate<Stage> predicate)
	{
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) return entry;
		}
		return null;
	}

	public static List<Stage> All(Predicate<Stage> predicate = null)
	{
		if (predicate == null) return new List<Stage>(entries.Values);

		var returnList = new List<Stage>();
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) returnList.Add(entry);
		}
		return returnList;
	}

	public static IEnumerable<string> AllKeys()
	{
		return new List<string>(entries.Keys);
	}

	public static int Count()
	{
		return entries.Keys.Count;
	}

	public static void AddFromList(Stage[] list)
	{
		entries = new Dictionary<string, Stage>();
		// Drops the cached campaign list so it is rebuilt from the new entries on next access.
		campaignStages = null;
		foreach (var entry in list) entries.Add(entry.Reference, entry);
	}

	private static List<Stage> campaignStages;
	public static List<Stage> CampaignStages { 
		get {
			if(campaignStages == null) {
				campaignStages = StageStore.All((stage) => stage.IsCampaignStage);
			}
			return campaignStages;
		}
	}

	public static int GetIndex(string reference) {
		// Returns -1 when reference is not a campaign stage.
		return CampaignStages.FindIndex((stage) => stage.Reference == reference);
	}

	/// <summary>
	/// Each step jumps below the current stage's UnlockLevel, so stages sharing an unlock level are
	/// skipped together. With unlock levels 1, 5, 10, level 12 and one step: 10, then
	/// GetMaxUnlockedStage(9) gives 5. Returns null once no lower stage exists; level must unlock
	/// at least one stage, as result.UnlockLevel is read before the loop.
	/// </summary>
	public static Stage GetHighestUnlockedStageMinusX(int level, int stagesToGoBack) {
		var result = GetMaxUnlockedStage(level);
		var levelRequirement = result.UnlockLevel;
		for (int i = 0; i < stagesToGoBack; i++)
		{
			result = GetMaxUnlockedStage(levelRequirement - 1);
			if (result == null) break;
			levelRequirement = result.UnlockLevel;
		}
		return result;
	}

	/// <summary>
	/// Returns the stage just before the first locked one, or null when even the first is locked:
	/// unlock levels 1, 5, 10 and level 7 give the stage at 5.
	/// </summary>
	public static Stage GetMaxUnlockedStage(int level) {
		Stage previous = null;
		foreach(var stage in CampaignStages) {
			if(stage.UnlockLevel > level) return previous;
			previous = stage;
		}
		return previous;
	}

	public static Stage GetNextUnlockedStage(int level) {
		return CampaignStages.Find((stage) => stage.UnlockLevel > level);
	}

	public static int GetMaxUnlockedStageIndex(int level) {
        // Starting at -1 makes "nothing unlocked" return -1; level 7 against 1, 5, 10 gives 1.
        int i = -1;
        foreach (var stage in CampaignStages)
        {
            if (stage.UnlockLevel > level) return i;
            i++;
        }
        return i;
    }

	public static int XPToNextStage(long xP) {
        var nextStage = GetNextUnlockedStage(LevelStore.GetLevel(xP));
		// -1 means no stage is left to unlock.
		return nextStage == null ? -1 : (int)(LevelStore.XpRequired(nextStage.UnlockLevel) - xP);
	}

	public static int PlaysToNextStage(long xP) {
		int tokenOwnerLevel = LevelStore.GetLevel(xP);
		var maxAvailablePlayStage = GetMaxUnlockedStage(tokenOwnerLevel);
		var nextUnlockablePlayStage = GetNextUnlockedStage(tokenOwnerLevel);
		// int.MaxValue means no stage is left to unlock.
		if(nextUnlockablePlayStage == null) return int.MaxValue;

		var xpTillUnlockable = (int)(LevelStore.XpRequired(nextUnlockablePlayStage.UnlockLevel) - xP);
		// Rounds up: 250 XP to go at 100 XP per play of the best unlocked stage gives 3 plays.
		return Mathf.CeilToInt((float)xpTillUnlockable / (float)maxAvailablePlayStage.XpReward);
	}

    public static float GetSoftCurrencyScale(string currentStageReference = null)
    {
        var user = Millionaire.Instance.User;
        // Defaults to the highest stage the user's level unlocks.
        Stage currentStage = currentStageReference == null ? StageStore.GetMaxUnlockedStage(user.Level) : StageStore.Get(currentStageReference);

        var items = currentStage.GetEventAdjustedCost(user.Level);
        // Scales against the first campaign stage, so a stage costing 300 soft currency where the
        // first costs 100 gives 3.
        return (float)items.Amount("soft_currency") / (float)StageStore.CampaignStages.First().GetEventAdjustedCost(user.Level).Amount("soft_currency");
    }

	public static List<Stage> GetActiveStages(int level) {
        List<Stage> stages = new List<Stage>();
        stages.AddRange(CampaignStages);
        // Event stages go right after the last unlocked campaign stage; with none unlocked the
        // index is -1 + 1 = 0, putting them first.
        stages.InsertRange(GetMaxUnlockedStageIndex(level) + 1, GetActiveEventStages(level));
        return stages;
    }

    private static List<Stage> GetActiveEventStages(int level)
    {
        // Scans every entry, not only campaign stages, keeping those whose related event reports
        // active.
        return All((stage) => stage.RelatedStageEvent != null && stage.RelatedStageEvent.IsActive());
    }
}
