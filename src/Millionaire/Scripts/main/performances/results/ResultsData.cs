/*
 * Holds one finished match's outcome for the results screen: correct answers, final tier cash,
 * stage, player and opponent rewards, event points, and extra granted rewards not yet animated.
 * The totals add PlayerRewards to those extra rewards. The level-up hard currency and energy come
 * from settings only while JustLevelled is true. The base and bonus splits are snapshots filled by
 * CalculateBaseAndBonusCurrencyAndXP and are zero until it runs. Queued actions come back grouped
 * by priority, highest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ResultsData
{
    /// <summary>
    /// Maps a priority to the actions enqueued with it, in enqueue order.
    /// </summary>
    private Dictionary<int, List<IResultsAction>> additionalActions;

    public ResultsData(int numberOfQuestionsAnsweredCorrectly, int finalTierCash, bool justLevelled, Model.Stage stage, Model.CollectionEvent activeCollectionEvent, MiniStoreData queuedMiniStoreDataAtGameEnd, string giftboxAffectedByVipMilestonePerk)
    {
        NumberOfQuestionsAnsweredCorrectly = numberOfQuestionsAnsweredCorrectly;
        FinalTierCash = finalTierCash;
        JustLevelled = justLevelled;
        Stage = stage;
        PlayerRewards = new Game.Rewards();
        OpponentRewards = new Game.Rewards();
        AuxiliaryGrantedRewardsNotYetAnimated = new GrantedRewards();
        ActiveCollectionEvent = activeCollectionEvent;
        CollectionEventPoints = 0;
        QueuedMiniStoreDataAtGameEnd = queuedMiniStoreDataAtGameEnd;
        GiftboxAffectedByVipMilestonePerk = giftboxAffectedByVipMilestonePerk;
        ResultType = ResultTypes.None;
        OpponentData = null;

        additionalActions = new Dictionary<int, List<IResultsAction>>();
    }

    public Model.Stage Stage { get; private set; }
    public Game.Rewards PlayerRewards { get; set; }
    public Game.Rewards OpponentRewards { get; set; }
    public GrantedRewards AuxiliaryGrantedRewardsNotYetAnimated { get; set; }
    public int NumberOfQuestionsAnsweredCorrectly { get; private set; }
    public int FinalTierCash { get; private set; }
    public bool JustLevelled { get; set; }
    public int CollectionEventPoints { get; set; }
    public Model.CollectionEvent ActiveCollectionEvent { get; private set; }
    public MiniStoreData QueuedMiniStoreDataAtGameEnd { get; private set; }
    public string GiftboxAffectedByVipMilestonePerk { get; private set; }
    public ResultTypes ResultType { get; set; }
    public Game.GameOpponentData OpponentData { get; set; }

    public int BaseSoftCurrencyReward { get; private set; }
    public int BonusSoftCurrencyReward { get; private set; }
    public int BaseXpReward { get; private set; }
    public int BonusXpReward { get; private set; }
    public int GiftboxGrindProgressMade { get; set; }

    /// <summary>
    /// Example: 200 coins in PlayerRewards plus 50 granted elsewhere gives 250.
    /// </summary>
    public int TotalSoftCurrency
    {
        get { return PlayerRewards.Amounts.GetTotalAmount("soft_currency") + AuxiliaryGrantedRewardsNotYetAnimated.GrantedItems.GetTotalAmount("soft_currency"); }
    }

    /// <summary>
    /// PlayerRewards don't count here; only the level-up setting and the extra granted rewards do.
    /// </summary>
    public int TotalHardCurrency
    {
        get
        {
            return (JustLevelled ? SettingsStore.GetInt("level_up_reward_hard_currency") : 0) + AuxiliaryGrantedRewardsNotYetAnimated.GrantedItems.GetTotalAmount("hard_currency");
        }
    }

    public int TotalXP
    {
        get { return PlayerRewards.Amounts.GetTotalAmount("xp") + AuxiliaryGrantedRewardsNotYetAnimated.GrantedItems.GetTotalAmount("xp"); }
    }

    public int TotalEnergy
    {
        get { return JustLevelled ? SettingsStore.GetInt("level_up_reward_energy") : 0; }
    }

    public bool Won
    {
        get { return ResultType == ResultTypes.Won; }
    }

    public bool Lost
    {
        get { return ResultType == ResultTypes.Lost; }
    }

    /// <summary>
    /// Takes a snapshot, so later changes to PlayerRewards aren't reflected until it is called
    /// again.
    /// </summary>
    public void CalculateBaseAndBonusCurrencyAndXP()
    {
        BaseSoftCurrencyReward = PlayerRewards.Amounts.GetBaseAmount("soft_currency");
        BonusSoftCurrencyReward = PlayerRewards.Amounts.GetTotalAmountOfItemDueToBonus("soft_currency", Model.BonusItemReason.FlashEventBonusSoftCurrency);
        BaseXpReward = PlayerRewards.Amounts.GetBaseAmount("xp");
        BonusXpReward = PlayerRewards.Amounts.GetTotalAmountOfItemDueToBonus("xp", Model.BonusItemReason.FlashEventBonusXp);
    }

    public void EnqueueAdditionalAction(IResultsAction action)
    {
        additionalActions.CreateOrAddToList(action.Priority, action);
    }

    /// <summary>
    /// Example: actions A(1), B(5), C(5) give keys [5, 1] after Sort and Reverse, so the result is
    /// B, C, A. The dictionary is left unchanged, so every call returns all queued actions.
    /// </summary>
    public List<IResultsAction> GetAdditionalActionsSortedByPriority()
    {
        List<IResultsAction> orderedActions = new List<IResultsAction>();
        List<int> sortedKeys = new List<int>(additionalActions.Keys);
        sortedKeys.Sort();
        sortedKeys.Reverse();
        foreach (int priority in sortedKeys)
        {
            additionalActions[priority].ForEach(action => orderedActions.Add(action));
        }
        return orderedActions;
    }
}
