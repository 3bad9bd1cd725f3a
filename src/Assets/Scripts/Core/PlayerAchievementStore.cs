/*
 * Tracks the player's progress records for achievements and tutorial steps, keyed by reference,
 * loading saved records whose reference still exists in AchievementStore or FTUEStore.
 * RecordAction filters achievements by eligibility, whitelist, action and per-tier parameter and
 * passes each match to ModifyProgress, which adds or sets progress, advances tiers in
 * UpdateTierIndexAndCompletion and may call MarkComplete. Most getters create an in-memory record
 * at tier 0 when none exists, so Load must run first; records reach the database only when a
 * method writes them.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

public static class PlayerAchievementStore
{
    private static Dictionary<string, PlayerAchievement> playerAchievements;

    public static bool Loaded { get; private set; }

    public static int NumberOfAchievementsWithClaimableRewards {
        get {
            // Counts eligible achievements with at least one tier reward ready to claim; this
            // creates records for achievements not yet tracked.
            return AchievementStore.All((achievement) => PlayerAchievementHelper.EligibleFor(achievement.Reference) && GetLowestClaimableRewardTierIndex(achievement.Reference).HasValue).Count;
        }
    }

    public static void Unload() {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) {
            return;
        }
        Loaded = true;
        playerAchievements = new Dictionary<string, PlayerAchievement>();
        // The settings, achievement and tutorial stores load first because the filter below looks
        // references up in them.
        SettingsStore.Load();
        AchievementStore.Load();
        FTUEStore.Load();
        Database.Load();
        foreach (var playerAchievement in PlayerData.ReadAllFromDB<PlayerAchievement>())
        {
            if (AchievementStore.Get(playerAchievement.Reference) != null || FTUEStore.Get(playerAchievement.Reference) != null)
            {
                playerAchievements.Add(playerAchievement.Reference, playerAchievement);
            }
        }
        // Runs after the dictionary is filled, and again in Remove, so the tutorial manager sees
        // the current records.
        FTUEManager.Initialize();
    }

    // parameter: to filter achievements with "parameter by tier", current parameter by tier has to equal to the parameter
    // whitelistedAchievementRef: To check against a subset of achievements whose reference matches the white listed achievement reference
    public static void RecordAction(Achievement.Action action, int amount = 1, string parameter = null, string whitelistedAchievementRef = null, bool retroactive = false) {
        foreach (var achievement in AchievementStore.All()) {
            // If the player is not eligible, skip
            if (!PlayerAchievementHelper.EligibleFor(achievement.Reference))
            {
                continue;
            }
            // If white listed achievement is not Null or Empty, check the white listed achievement reference and the achievement reference
            if (!string.IsNullOrEmpty(whitelistedAchievementRef)
                && achievement.Reference != whitelistedAchievementRef)
            {
                continue;
            }
            // Check the action with achievement's action
            if (action != achievement.ActionRequired)
            {
                continue;
            }
            // If the RequiredParameterByTier is set, get the player achievement from database; if the parameters do not match, skip.
            if (achievement.RequiredActionParameterByTier != null && achievement.RequiredActionParameterByTier.Length > 0) {
                var newAchievement = GetPlayerAchievementCreatingIfNecessary(achievement.Reference);
                // Picks the parameter required by the player's current tier, so an action counts
                // only toward the tier it matches.
                var parameterByTier = achievement.RequiredActionParameterByTier[newAchievement.CurTierIndex];
                if (parameter != parameterByTier)
                {
                    continue;
                }
            }
            ModifyProgress(achievement, amount, achievement.ActionConsequence, retroactive);
        }
    }

    public static int GetProgress(string reference) {
        // Reading progress for an untracked reference creates a tier 0 record in memory and logs
        // it as received, without writing it.
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.Progress;
    }

    public static int GetLastSeenProgress(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.ProgressLastSeen;
    }

    public static bool HasUnseenProgress(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.ProgressLastSeen != playerAchievement.Progress;
    }

    public static bool HasRetroactiveProgressBeenGranted(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.RetroactiveProgressGranted;
    }

    public static int GetCurTierIndex(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.CurTierIndex;
    }

    public static int GetHighestTierIndexClaimed(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.HighestTierIndexClaimed;
    }

    public static int? GetLowestClaimableRewardTierIndex(string reference)
    {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        // A tier is claimable once complete; while the current tier is unfinished only the tiers
        // below it qualify. E.g. current tier 2 unfinished with highest claimed 0 gives 1; with 1
        // claimed it gives null.
        var tierToCheck = playerAchievement.CurTierComplete ?
                            playerAchievement.CurTierIndex : playerAchievement.CurTierIndex - 1;
        var alreadyClaimedTier = playerAchievement.HighestTierIndexClaimed;
        if (alreadyClaimedTier >= tierToCheck) {
            return null;
        }
        // Rewards are claimed one tier at a time, lowest first.
        return alreadyClaimedTier + 1;
    }

    public static bool IsComplete(string reference) {
        // Unlike the getters above, this and IsClaimable never create a record for an untracked
        // reference.
        return playerAchievements.ContainsKey(reference) && playerAchievements[reference].Complete;
    }

    public static bool IsClaimable(string reference) {
        return playerAchievements.ContainsKey(reference) && GetLowestClaimableRewardTierIndex(reference).HasValue;
    }

    public static bool IsCompleteAndClaimed(string reference) {
        return IsComplete(reference) && !IsClaimable(reference);
    }

    public static bool NeitherCompleteNorClaimable(string reference) {
        return !IsComplete(reference) && !IsClaimable(reference);
    }

    public static DateTime GetDateCompleted(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        return playerAchievement.DateCompleted;
    }

    public static void RecordProgressSeen(string reference) {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        playerAchievement.ProgressLastSeen = playerAchievement.Progress;
        playerAchievement.Write(true);
    }

    public static void MarkTierRewardClaimed(string reference, int tier)
    {
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        // The value is set, not raised: passing a lower tier lowers it.
        playerAchievement.HighestTierIndexClaimed = tier;
        playerAchievement.Write();
        EventManager.Trigger(EventKeys.AchievementUpdate);
    }

    public static void MarkComplete(string reference) {
        if (!PlayerAchievementHelper.EligibleFor(reference))
        {
            return;
        }
        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(reference);
        // An already complete record keeps its original completion date.
        if (playerAchievement.Complete) {
            return;
        }
        playerAchievement.Complete = true;
        playerAchievement.DateCompleted = SystemTime.Now;
        var achievement = AchievementStore.Get(reference);
        if (achievement != null)
        {
            // Cap progress/tier at the max
            playerAchievement.CurTierIndex = achievement.NumTiers - 1;
            // Jumps to the last tier and its full progress requirement, whatever progress had been
            // reached.
            playerAchievement.Progress = achievement.ProgressRequiredForTier[achievement.NumTiers - 1];
        }
        playerAchievement.Write();
        EventManager.Trigger(EventKeys.AchievementUpdate);
    }

    public static void Remove(string reference) {
        if (playerAchievements.ContainsKey(reference)) {
            // Deletes the saved record as well as the cached one; unknown references are ignored.
            playerAchievements[reference].Delete();
            playerAchievements.Remove(reference);
            FTUEManager.Initialize();
        }
    }


    // private methods

    private static void ModifyProgress(Achievement achievement, int amount, Achievement.ActionConsequences actionConsequence, bool retroactive = false) {
        if (!PlayerAchievementHelper.EligibleFor(achievement.Reference)) {
            return;
        }

        var playerAchievement = GetPlayerAchievementCreatingIfNecessary(achievement.Reference);
        // Completed achievements ignore any further progress.
        if (playerAchievement.Complete) {
            return;
        }
        var currentProgress = playerAchievement.Progress;
        // Any other consequence leaves progress as is, though tiers are still rechecked and the
        // record is written.
        switch (actionConsequence) {
            case Achievement.ActionConsequences.AddProgress:
                playerAchievement.Progress += amount;
                break;
            case Achievement.ActionConsequences.SetProgress:
                playerAchievement.Progress = amount;
                break;
        }

        if (Application.isPlaying)
        {
            // Only increases are logged, so a SetProgress that lowers progress sends nothing;
            // logging happens only while the application is playing.
            var progressIncrease = playerAchievement.Progress - currentProgress;
            if (progressIncrease > 0) {
                VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.AchievementProgress(achievement.Reference, playerAchievement.CurTierIndex, progressIncrease, currentProgress);
            }
        }

        UpdateTierIndexAndCompletion(playerAchievement);

        if (retroactive)
        {
            // Records that back-dated progress was applied, which
            // HasRetroactiveProgressBeenGranted reports.
            playerAchievement.RetroactiveProgressGranted = true;
        }
        playerAchievement.Write();
        EventManager.Trigger(EventKeys.AchievementUpdate);
    }

    private static void UpdateTierIndexAndCompletion(PlayerAchievement playerAchievement) {
        if (!PlayerAchievementHelper.EligibleFor(playerAchievement.Reference)) {
            return;
        }
        // Loops so that one large change can pass several tiers in a single call, logging each
        // completed tier and each new tier reached.
        while (playerAchievement.CurTierComplete) {
            LogTierCompleted(playerAchievement.Reference, playerAchievement.CurTierIndex);

            if (playerAchievement.OnLastTier)
            {
                // On the last tier progress is capped at that tier's requirement before the
                // achievement is marked complete, which ends the loop.
                playerAchievement.Progress = playerAchievement.Achievement.ProgressRequiredForTier[
                    playerAchievement.CurTierIndex];
                MarkComplete(playerAchievement.Reference);
                break;
            }
            playerAchievement.CurTierIndex++;
            LogNewAchievementOrTier(playerAchievement.Reference, playerAchievement.CurTierIndex);

            if (playerAchievement.Achievement.ResetProgressOnReachNewTier) {
                // With reset enabled, progress beyond the tier just completed is discarded rather
                // than carried into the next tier.
                playerAchievement.Progress = 0;
            }
        }
        // Written even when no tier changed.
        playerAchievement.Write();
    }

    private static PlayerAchievement GetPlayerAchievementCreatingIfNecessary(string reference) {
        if (!playerAchievements.ContainsKey(reference)) {
            // The record starts at tier 0 and stays only in memory until something calls Write on
            // it.
            playerAchievements.Add(reference, new PlayerAchievement(reference, 0));
            LogNewAchievementOrTier(reference, 0);
        }
        return playerAchievements[reference];
    }

    private static void LogNewAchievementOrTier(string reference, int tierIndex) {
        if (!EligibleToLogAchievement(reference)) {
            return;
        }
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.AchievementReceive(reference, tierIndex);
    }

    private static void LogTierCompleted(string reference, int tierCompleted) {
        if (!EligibleToLogAchievement(reference)) {
            return;
        }
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.AchievementComplete(reference, tierCompleted);
    }

    private static bool EligibleToLogAchievement(string reference) {
        // References known only to FTUEStore are never logged, and nothing is logged outside play
        // mode.
        return Application.isPlaying && AchievementStore.Contains(reference);
    }
}
