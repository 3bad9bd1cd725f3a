/*
 * Drives one rival event through bounty selection, matchmaking, an active rivalry and its
 * completion. Saved state lives in PlayerRivalEventProgress.Instance. The helper itself keeps only
 * the event reference, the event model and the bounty chosen for matchmaking, and one cached
 * instance is reused until another event is requested. A rivalry starts when
 * UpdateStateToMatchmaking stores a bounty and UpdateStateToActiveRivalry charges for it. It
 * completes when GetState sees the end time pass, and the reward method settles it and returns the
 * state to bounty selection.
 */
using System.Collections.Generic;
using Model;
using VelrilixServices;
using UnityEngine;

public class RivalEventHelper
{
    /// <summary>
    /// Helper for the most recently requested event; replaced whenever a different event reference
    /// is requested.
    /// </summary>
    private static RivalEventHelper instance;
    private string eventReference;
    private Model.FlashEvent evnt;
    /// <summary>
    /// Held only in memory between UpdateStateToMatchmaking and UpdateStateToActiveRivalry, so both
    /// calls must go to the same instance.
    /// </summary>
    private GeneratedBounty matchmakingPendingBounty;

    /// <summary>
    /// Resumes whatever event the saved progress refers to, without clearing it.
    /// </summary>
    private RivalEventHelper()
    {
        eventReference = PlayerRivalEventProgress.Instance.EventReference;
        evnt = FlashEventStore.Get(eventReference);
    }

    /// <summary>
    /// A different event wipes saved progress first, so no state carries over from the previous
    /// event.
    /// </summary>
    private RivalEventHelper(string eventReference)
    {
        PlayerRivalEventProgress.Instance.Clear();
        PlayerRivalEventProgress.Instance.SetCurrentEventReference(eventReference);
        this.eventReference = eventReference;
        evnt = FlashEventStore.Get(eventReference);
    }

    public enum State
    {
        BountySelect,
        ActiveRivalry,
        CompletedRivalry
    }

    /// <summary>
    /// Values of the "rivals_event.team_color" setting read by GeneratePlayerTeamColor.
    /// </summary>
    public const int TEAM_COLOR_SETTING_RANDOM = 0;
    public const int TEAM_COLOR_SETTING_BLUE = 1;
    public const int TEAM_COLOR_SETTING_RED = 2;

    public enum TeamColor
    {
        Red,
        Blue
    }

    public struct GeneratedBounty
    {
        /// <summary>
        /// The player's level and wallet at generation are kept because cost and reward are scaled
        /// from them.
        /// </summary>
        public readonly int PlayerLevelAtGeneration;
        public readonly long PlayerTotalSoftCurrencyAtGeneration;

        public readonly int BountyLevel;
        public readonly int TargetGames;

        public readonly Model.ItemAmount Cost;
        public readonly Model.ItemAmountWithData Reward;

        public GeneratedBounty(int playerLevelAtGeneration, long playerTotalSoftCurrencyAtGeneration, int bountyLevel, int targetGames, Model.ItemAmount cost, Model.ItemAmountWithData reward)
        {
            PlayerLevelAtGeneration = playerLevelAtGeneration;
            PlayerTotalSoftCurrencyAtGeneration = playerTotalSoftCurrencyAtGeneration;
            BountyLevel = bountyLevel;
            this.TargetGames = targetGames;
            Cost = cost;
            Reward = reward;
        }
    }

    public bool ActiveRivalryInProgress
    {
        get { return GetState() == State.ActiveRivalry; }
    }

    /// <summary>
    /// The first call resumes saved progress. If that progress belongs to another event, for
    /// example saved "A" while "B" is requested, the helper is replaced at once by one that clears
    /// progress for "B".
    /// </summary>
    public static RivalEventHelper GetInstance(Model.FlashEvent rivalEvent)
    {
        if (instance == null)
        {
            instance = new RivalEventHelper();
        }

        if (instance.eventReference != rivalEvent.Reference)
        {
            instance = new RivalEventHelper(rivalEvent.Reference);
        }

        return instance;
    }

    public static Model.ItemAmountWithData ProcessRewardBasedOnOutcome(
        Model.ItemAmountWithData originalReward, ActiveRivalry.Outcome outcome)
    {
        // Only a tie changes the reward; wins, losses and unknown outcomes keep it as it is.
        switch (outcome)
        {
            case ActiveRivalry.Outcome.PlayerWon:
            case ActiveRivalry.Outcome.PlayerLost:
            default:
                return originalReward;
            case ActiveRivalry.Outcome.Tie:
                return ProcessRewardForTie(originalReward);
        }
    }

    public int GetPlayerWinDelta()
    {
        return Model.PlayerRivalEventProgress.Instance.PlayerWinDelta;
    }

    public State GetState()
    {
        // Reading the state has a side effect: once server time is known, an active rivalry whose
        // end time has passed is saved as completed before the state is returned.
        if (Model.PlayerRivalEventProgress.Instance.EventState == State.ActiveRivalry
            && SystemTime.HasServerTime
            && SystemTime.Now >= Model.PlayerRivalEventProgress.Instance.RivalryEndTime)
        {
            UpdateStateToCompletedRivalry();
        }

        return Model.PlayerRivalEventProgress.Instance.EventState;
    }

    public ActiveRivalry GetActiveRivalry()
    {
        // GenerateBounty is handed to the progress store to build the rivalry's bounty. The
        // opponent's score and XP are then recomputed for now and saved only when they changed.
        ActiveRivalry activeRivalry = Model.PlayerRivalEventProgress.Instance.GetActiveRivalry(evnt, GenerateBounty);

        bool scoreOrXpUpdated = activeRivalry.RivalOpponentData.UpdateCurrentScoreAndXp();
        if (scoreOrXpUpdated)
        {
            Model.PlayerRivalEventProgress.Instance.SetActiveRivalry(activeRivalry);
        }

        return activeRivalry;
    }
    
    public void UpdateStateToMatchmaking(GeneratedBounty chosenBounty)
    {
        matchmakingPendingBounty = chosenBounty;
    }

    public ActiveRivalry UpdateStateToActiveRivalry(Model.User user, RivalOpponentData opponent, TeamColor userTeamColor)
    {
        ActiveRivalry activeRivalry;
        // Creating the rivalry, charging the cost and saving the new state all run inside one
        // Transaction that is committed after every step.
        using (var transaction = new Transaction())
        {
            activeRivalry = new ActiveRivalry(scoreOnBountyStart: 0, rivalOpponentData: opponent, generatedBounty: matchmakingPendingBounty, userTeamColor: userTeamColor);
            ChargeForBounty(user, matchmakingPendingBounty);
            PlayerRivalEventProgress.Instance.SetState(State.ActiveRivalry);
            PlayerRivalEventProgress.Instance.SetActiveRivalry(activeRivalry);
            transaction.Commit();
        }

        return activeRivalry;
    }

    public void UpdateStateToCompletedRivalry()
    {
        PlayerRivalEventProgress.Instance.SetState(State.CompletedRivalry);
    }

    public GrantedRewards GrantRewardIfApplicableAndResetStateToBountySelection(Model.User user)
    {
        var activeRivalry = GetActiveRivalry();
        var rivalOutcome = activeRivalry.GetOutcome();
        var rewardWithModifications = ProcessRewardBasedOnOutcome(activeRivalry.GeneratedBounty.Reward, rivalOutcome);

        var bountyLevel = activeRivalry.GeneratedBounty.BountyLevel;
        var bounty = evnt.RivalEventData.GetBountyOfLevel(bountyLevel);
        // Analytics status: "HUS" or "Wallet" by cost type, and empty for any other cost type.
        var statusTag = bounty.CostType == RivalEventBounty.CostTypes.MultipleOfHUSCost ? "HUS" :
                            bounty.CostType == RivalEventBounty.CostTypes.MultipleOfWalletSize ? "Wallet" :
                            string.Empty;

        var transactionData = new TransactionData("rivalry_end_reward", Gilbert.StringFromDate(evnt.StartTime, true), null);
        transactionData.Data
            .SetEventClass("rival_event")
            .SetEventReference(eventReference)
            .SetPlayerWon((rivalOutcome == ActiveRivalry.Outcome.PlayerWon ? 2 : (rivalOutcome == ActiveRivalry.Outcome.Tie ? 1 : 0)))
            .SetRank(bountyLevel)
            .SetStatus(statusTag)
            .SetScore(activeRivalry.PlayerScore)
            .SetOpponentScore(activeRivalry.RivalOpponentData.CurrentScore);

        // The win delta is updated for every outcome, before any reward is granted.
        RecordRivalryOutcome(rivalOutcome);

        // A loss grants nothing. It logs a zero-amount transaction with the player's current count
        // of the reward item, resets to bounty selection and returns null.
        if (rivalOutcome == ActiveRivalry.Outcome.PlayerLost)
        {
            SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(rewardWithModifications.ItemReference, 0, user.ItemCount(rewardWithModifications.ItemReference), transactionData);
            ResetStateToBountySelection();
            return null;
        }

        GrantedRewards outputRewards;
        using (var transaction = new Transaction())
        {
            outputRewards = user.Grant(rewardWithModifications, transactionData);
            ResetStateToBountySelection();
            transaction.Commit();
        }

        return outputRewards;
    }

    public void RecordPlayerScore(long scoreDelta)
    {
        // Going through GetActiveRivalry also refreshes the opponent. The stored score becomes the
        // previous score plus scoreDelta.
        var previousScore = GetActiveRivalry().PlayerScore;
        PlayerRivalEventProgress.Instance.UpdatePlayerScore(previousScore + scoreDelta);
    }

    public void EndEvent()
    {
        evnt.Progress.SetFinished();
    }

    public void DebugClearProgress()
    {
        // Same reset as starting a new event, but the current instance is kept.
        PlayerRivalEventProgress.Instance.Clear();
        PlayerRivalEventProgress.Instance.SetCurrentEventReference(eventReference);
    }

    public TeamColor GeneratePlayerTeamColor()
    {
        var teamColorSetting = SettingsStore.GetInt("rivals_event.team_color");
        switch (teamColorSetting)
        {
            case TEAM_COLOR_SETTING_RANDOM:
                // NextDouble above 0.5 picks Red, otherwise Blue. Setting values other than the
                // three constants fall through to Red.
                return (Gilbert.Rand.NextDouble() > 0.5 ? TeamColor.Red : TeamColor.Blue);
            case TEAM_COLOR_SETTING_BLUE:
                return TeamColor.Blue;
            case TEAM_COLOR_SETTING_RED:
                return TeamColor.Red;
        }

        return TeamColor.Red;
    }

    public List<GeneratedBounty> GetBounties(int playerLevel, long playerTotalSoftCurrency)
    {
        var possibleExistingBountyGenData = PlayerRivalEventProgress.Instance.GetBountyGenData();

        // A stored snapshot means bounties were already generated since the last reset. Reusing it
        // keeps costs and rewards fixed even if the player's level or wallet has changed.
        if (possibleExistingBountyGenData.HasValue)
        {
            var existingBountyGenData = possibleExistingBountyGenData.Value;
            return GenerateAllBounties(existingBountyGenData);
        }

        PlayerRivalEventProgress.Instance.SetBountyGenData(playerLevel, playerTotalSoftCurrency);

        return GenerateAllBounties(playerLevel, playerTotalSoftCurrency);
    }

    private static Model.ItemAmountWithData ProcessRewardForTie(Model.ItemAmountWithData originalReward)
    {
        // Halves and rounds up, e.g. 2501 becomes 1251. Soft currency is then also passed through
        // Ceiling(1000).
        var amountScaledDownBy2 = Mathf.CeilToInt(originalReward.Amount / 2f);
        if (originalReward.ItemReference == "soft_currency")
        {
            amountScaledDownBy2 = amountScaledDownBy2.Ceiling(1000);
        }
        
        return originalReward.WithNewAmount(amountScaledDownBy2);
    }

    private List<GeneratedBounty> GenerateAllBounties(PlayerRivalEventProgress.BountyGenerationData bountyGenData)
    {
        return GenerateAllBounties(bountyGenData.PlayerLevelAtBountyGeneration, bountyGenData.PlayerWalletSizeAtBountyGeneration);
    }

    private List<GeneratedBounty> GenerateAllBounties(int playerLevel, long playerTotalSoftCurrency)
    {
        return evnt.RivalEventData.Bounties.AsList().Map(
                bounty => GenerateBounty(bounty.BountyLevel, playerLevel, playerTotalSoftCurrency));
    }

    private GeneratedBounty GenerateBounty(int bountyLevel, PlayerRivalEventProgress.BountyGenerationData bountyGenData)
    {
        return GenerateBounty(bountyLevel, bountyGenData.PlayerLevelAtBountyGeneration, bountyGenData.PlayerWalletSizeAtBountyGeneration);
    }

    private GeneratedBounty GenerateBounty(int bountyLevel, int playerLevel, long playerTotalSoftCurrency)
    {
        var bounty = evnt.RivalEventData.GetBountyOfLevel(bountyLevel);

        return new GeneratedBounty(playerLevel, playerTotalSoftCurrency, bountyLevel, bounty.TargetGames, bounty.GetScaledCost(playerLevel, playerTotalSoftCurrency), bounty.GetReward(playerLevel, playerTotalSoftCurrency));
    }

    private void ResetStateToBountySelection()
    {
        // Clearing the snapshot lets the next GetBounties scale from the player's current level
        // and wallet.
        PlayerRivalEventProgress.Instance.ClearBountyGenData();
        PlayerRivalEventProgress.Instance.SetState(State.BountySelect);
    }

    private void RecordRivalryOutcome(ActiveRivalry.Outcome outcome)
    {
        // A win adds 1, a loss subtracts 1, and a tie leaves the delta unchanged.
        var winDeltaChange = outcome == ActiveRivalry.Outcome.PlayerWon ? 1 : (outcome == ActiveRivalry.Outcome.PlayerLost ? -1 : 0);
        PlayerRivalEventProgress.Instance.UpdateRivalryWinDelta(winDeltaChange);
    }

    private void ChargeForBounty(Model.User user, GeneratedBounty bounty)
    {
        var bountyConfig = evnt.RivalEventData.GetBountyOfLevel(bounty.BountyLevel);
        var statusTag = bountyConfig.CostType == RivalEventBounty.CostTypes.MultipleOfHUSCost ? "HUS" :
                            bountyConfig.CostType == RivalEventBounty.CostTypes.MultipleOfWalletSize ? "Wallet" :
                            string.Empty;

        var transactionData = new TransactionData("rivalry_start_spend", Gilbert.StringFromDate(evnt.StartTime, true), null);
        transactionData.Data
            .SetEventClass("rival_event")
            .SetEventReference(eventReference)
            .SetRank(bounty.BountyLevel)
            .SetStatus(statusTag);

        // Consumes the cost scaled when the bounty was generated, not a freshly computed one.
        user.Consume(bounty.Cost.ItemReference, transactionData, bounty.Cost.Amount);
    }
}
