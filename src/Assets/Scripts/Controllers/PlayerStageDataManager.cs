/*
 * Keeps, per stage reference, the player's best tier index and a running cash total, both read
 * from stored player data by Load and written back right after every change. Load must run before
 * any other member because every other member reads the two trackers. The highest tier across all
 * stages is computed lazily from the stored highscores and then kept up to date by
 * SetHighscoreForStageIfApplicable. Unload drops both trackers and the cached highest tier, so the
 * next Load rebuilds everything.
 */
using Candy;
using Candy.CandyDebug;
using UnityEngine;
using System;

public static class PlayerStageDataManager {

    public static bool Loaded { get; private set; }

    private static PlayerDataDictionary<string, int> highscoresTracker;

    private static int? highestTierIndexReached;
    public static int HighestTierIndexReached {
        get {
           // Computed once after each Load or Unload as the maximum over all stored highscores,
           // starting from 0; for example {a: 2, b: 5} gives 5, and an empty tracker gives 0.
           if (!highestTierIndexReached.HasValue){
				highestTierIndexReached = 0;
				foreach (int highscore in highscoresTracker.Values){
					highestTierIndexReached = Mathf.Max(highestTierIndexReached.Value, highscore);
				}
           }
           return highestTierIndexReached.Value;
        }
    }

    private static PlayerDataDictionary<string, long> cashTotalTracker;

    // Init and end methods

    public static void Load(bool force = false) {
        if (Loaded && !force) return;

        highscoresTracker = PlayerData.Read("highscores_tracker", new PlayerDataDictionary<string, int>("highscores_tracker"));
        cashTotalTracker = PlayerData.Read("cash_total_tracker", new PlayerDataDictionary<string, long>("cash_total_tracker"));

        Loaded = true;
    }

    public static void Unload() {
        highscoresTracker = null;
        highestTierIndexReached = null;
        cashTotalTracker = null;

        Loaded = false;
    }

    // Local Highscore methods

    public static int? GetHighscoreForStage(string stageRef) {
        int highscoreTierIndex;
        return highscoresTracker.TryGetValue(stageRef, out highscoreTierIndex) ? highscoreTierIndex : (int?)null;
    }

	public static Boolean SetHighscoreForStageIfApplicable(string stageRef, int finalSafeTierIndex) {
		// Negative tiers are ignored, and a score equal to the stored one is not a new highscore,
		// so only strict improvements are stored and announced.
		if (finalSafeTierIndex < 0) return false;

        int? highscore = GetHighscoreForStage(stageRef);
        if (highscore.HasValue && finalSafeTierIndex <= highscore.Value) {
            return false;
        }

        // Track highest stage Reached
        if (finalSafeTierIndex > HighestTierIndexReached) {
            highestTierIndexReached = finalSafeTierIndex;
            EventManager.Trigger(EventKeys.HighestTierUpdate, finalSafeTierIndex);
        }

        highscoresTracker[stageRef] = finalSafeTierIndex;
        // Persists at once, so the stored data matches the tracker after each accepted highscore.
        highscoresTracker.Write(true);

        EventManager.Trigger(EventKeys.HighscoreOnStage, stageRef);
        return true;
    }

    // Cash total methods

    public static long GetCashTotalForStage(string stageRef) {
        // A stage with no entry reports 0 rather than throwing.
        return !cashTotalTracker.ContainsKey(stageRef) ? 0L : cashTotalTracker[stageRef];
    }


    public static void SetCashTotalForStage(string stageRef, long amount) {
        // Missing stages get a placeholder entry first, which the indexer then overwrites with the
        // given amount.
        if (!cashTotalTracker.ContainsKey(stageRef)) cashTotalTracker.Add(stageRef, 0L);

        cashTotalTracker[stageRef] = amount;
        cashTotalTracker.Write(true);
    }
}
