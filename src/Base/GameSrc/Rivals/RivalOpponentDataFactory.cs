/*
 * Creates a simulated opponent for a new rivalry. It picks a level around the player's, asks
 * Game.RivalAi for a target score from the player's win delta and stats, and then builds the
 * RivalOpponentData inside the FetchRandomFacebookOpponentData callback.
 */
using Model;
using Utilities;
using UnityEngine;
using UnityEngine.Events;

public class RivalOpponentDataFactory : OpponentDataFactory
{
    private Model.FlashEvent rivalEvent;
    private int userLevel, userLeagueTierIndex;

    public RivalOpponentDataFactory(Model.FlashEvent rivalEvent, int userLevel, int userLeagueTierIndex)
    {
        this.rivalEvent = rivalEvent;
        this.userLevel = userLevel;
        this.userLeagueTierIndex = userLeagueTierIndex;
    }

    private float PlayerAvgCorrectQuestions
    {
        get { return PlayerStats.GetUserInstance().AverageCorrectQuestions; }
    }

    private float PlayerWinRate
    {
        get { return PvpData.GetUserInstance().PvpPlayerWinRate; }
    }

    public void GetRivalEventOpponent(int targetGames, UnityAction<RivalOpponentData> onComplete)
    {
        int opponentLevel = GenerateFakeLevel(userLevel);
        long targetScore = GenerateTargetScore(targetGames, userLevel, RivalEventHelper.GetInstance(rivalEvent).GetPlayerWinDelta());
        // Taken before the fetch, so the rivalry window starts at request time and lasts
        // MatchDuration.
        var now = SystemTime.Now;

        FetchRandomFacebookOpponentData((fbId, name, photo) =>
        {
            // Starts at score 0, with Xp and InitialXp both set to LevelStore.XpRequired for the
            // chosen level.
            var rivalOpponentData = new RivalOpponentData(fbId, name, GenerateFakeLeagueTier(opponentLevel, userLeagueTierIndex).Reference, GenerateFakeCosmeticItem(EquippableItem.Slots.Hat, opponentLevel), GenerateFakeCosmeticItem(EquippableItem.Slots.Frame, opponentLevel), targetScore, 0, LevelStore.XpRequired(opponentLevel), LevelStore.XpRequired(opponentLevel), now, now + rivalEvent.RivalEventData.MatchDuration, PlayerWinRate, PlayerAvgCorrectQuestions, Gilbert.GetRandomSeed(), photo);
            onComplete(rivalOpponentData);
        });
    }

    private int GenerateFakeLevel(int playerLevel)
    {
        var playerCurrentStage = StageStore.GetMaxUnlockedStage(playerLevel);
        var nextHusStage = StageStore.GetNextUnlockedStage(playerCurrentStage.UnlockLevel);
        bool playerIsMaxAllowedLevel = nextHusStage == null;

        int maxLevelDifferenceForMedianLevelOpponent = SettingsStore.GetInt("rivals_event.fake_opponent.max_level_modifier");
        float maxLevelDistanceForHigherLevelOpponent = SettingsStore.GetFloat("rivals_event.fake_opponent.max_level_distance");

        int maxAllowedOpponentLevel = playerCurrentStage.UnlockLevel;
        int lowestAllowedOpponentLevel = 0;

        // At the last stage, the upper bound is player level plus max_level_modifier, capped at
        // MaxLevel. Otherwise it stays below the next stage's unlock level.
        if (playerIsMaxAllowedLevel)
        {
            lowestAllowedOpponentLevel = System.Math.Min(
                playerLevel + maxLevelDifferenceForMedianLevelOpponent,
                LevelStore.MaxLevel);
        }
        else
        {
            lowestAllowedOpponentLevel = System.Math.Min(
                nextHusStage.UnlockLevel - 1,
                Mathf.CeilToInt(playerLevel + (playerLevel * maxLevelDistanceForHigherLevelOpponent)));
        }

        // Example: level 20, distance 0.25 and next stage at 30 give an upper bound of min(29, 25)
        // = 25 and a lower bound of max(0, 15) = 15, so Next receives 15 and 26.
        maxAllowedOpponentLevel = System.Math.Max(
            0,
            Mathf.CeilToInt(playerLevel - (playerLevel * maxLevelDistanceForHigherLevelOpponent)));

        return Gilbert.Rand.Next(
            maxAllowedOpponentLevel,
            lowestAllowedOpponentLevel + 1);
    }

    private long GenerateTargetScore(int targetGames, int playerLevel, int rivalryWinDelta)
    {
        // Uses the player's current stats, read through the two properties above.
        return Game.RivalAi.GenerateTargetScore(targetGames, playerLevel, rivalryWinDelta,
            PlayerAvgCorrectQuestions, PlayerWinRate);
    }
}
