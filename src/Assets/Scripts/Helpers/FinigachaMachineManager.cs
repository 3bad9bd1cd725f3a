/*
 * Runs one player's draws from a finigacha machine, which has a fixed pool of weighted capsules
 * that can each be claimed once, plus an optional reward for emptying the machine. The constructor
 * loads the machine model and the player's persisted state, then builds caches of claimed and
 * remaining capsules and per-item odds for what is left. PullItem charges the user, picks a
 * remaining capsule, persists the claim through RecordCapsuleGranted, which also updates those
 * caches, and grants the item. GetViewData and its helpers build display data from the caches and
 * player state, so claims changed elsewhere are not seen until PopulateCaches runs again.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FinigachaMachineManager
{
    private readonly FinigachaMachine machineModel;
    private readonly PlayerFinigachaMachine playerMachine;
    /// <summary>
    /// Persists playerMachine through the store given to the constructor; invoked after each change
    /// to the player's machine state.
    /// </summary>
    private readonly UnityAction writeMachine;
    /// <summary>
    /// Every capsule in the machine, claimed or not; its order is the order the caches and the
    /// visualization iterate in.
    /// </summary>
    private readonly List<GiftBoxItem> allCapsulesInPool;
    /// <summary>
    /// Holds an entry for every capsule in allCapsulesInPool, so the lookups in
    /// GetCapsulesToVisualize and GetItemThatPlayerGotFromOrWillGetFromCapsule need no existence
    /// check.
    /// </summary>
    private Dictionary<GiftBoxItem, bool> cachedClaimedCapsulesDict;
    private Dictionary<GiftBoxItem, PlayerFinigachaClaimedReward> cachedClaimedRewardsByCapsule; // an entry will only be present here if its corresponding key is true in cachedClaimedCapsulesDict
    /// <summary>
    /// Unclaimed capsules; its Count is the remaining number, and it is the pool handed to the
    /// random draw and to the odds computation.
    /// </summary>
    private List<GiftBoxItem> cachedRemainingCapsules;
    /// <summary>
    /// Distinct item references of the remaining capsules, grouped by item type and then rarity;
    /// rebuilt by PopulateOddsCaches.
    /// </summary>
    private Dictionary<Item.Types, Dictionary<Item.Rarities, List<string>>> cachedRemainingItemsByRarityByType;
    /// <summary>
    /// Keyed by item reference, so capsules holding the same item share one entry.
    /// </summary>
    private Dictionary<string, OddsAndNumLeft> cachedOddsByRemainingItem; 

    /// <summary>
    /// allCapsulesInPool must be assigned before PopulateCaches, which iterates it; the last-use
    /// time is stamped and written only after the caches are built.
    /// </summary>
    public FinigachaMachineManager(string machineReference, IPlayerFinigachaMachineStore playerMachineStore, int userHusIndex)
    {
        machineModel = FinigachaMachineStore.Get(machineReference);
        playerMachine = playerMachineStore.GetMachine(machineReference);
        writeMachine = () => playerMachineStore.WriteMachine(playerMachine);
        allCapsulesInPool = machineModel.GetAllGiftBoxItemsInPool();
        PopulateCaches(userHusIndex);
        playerMachine.UpdateLastUseTimeToNow();
        writeMachine();
    }

    /// <summary>
    /// Counted from the persisted claims rather than from a cache; it drives GetCost, so the price
    /// can change after each draw.
    /// </summary>
    private int NumCapsulesDrawn { get { return playerMachine.ClaimedRewards.Count; } }
    private int NumCapsulesRemaining { get { return cachedRemainingCapsules.Count; } }
    private int NumCapsulesTotal { get { return allCapsulesInPool.Count; } }

    /// <summary>
    /// Returned by a successful pull: the drawn capsule's reference and what the user was granted.
    /// </summary>
    public struct PullItemResult
    {
        public readonly string CapsuleReference;
        public readonly GrantedRewards GrantedRewards;

        public PullItemResult(string capsuleReference, GrantedRewards grantedRewards)
        {
            CapsuleReference = capsuleReference;
            GrantedRewards = grantedRewards;
        }
    }

    /// <summary>
    /// Odds is an item's share of the total remaining weight, and NumLeft is how many remaining
    /// capsules hold it.
    /// </summary>
    private struct OddsAndNumLeft
    {
        public readonly float Odds;
        public readonly int NumLeft;

        public OddsAndNumLeft(float odds, int numLeft)
        {
            Odds = odds;
            NumLeft = numLeft;
        }
    }

    /// <summary>
    /// Pairs the preview item of an unopened capsule with that capsule's weight, as input to
    /// GetOddsByItem.
    /// </summary>
    private struct ItemAndWeight
    {
        public readonly ItemAmountWithData Item;
        public readonly float Weight;

        public ItemAndWeight(ItemAmountWithData item, float weight)
        {
            Item = item;
            Weight = weight;
        }
    }

    public FinigachaMachineViewData GetViewData(int husIndex)
    {
        // Cost is passed as null once nothing remains, so no price is shown for an empty machine.
        return new FinigachaMachineViewData(NumCapsulesRemaining <= 0 ? null : GetCost(), NumCapsulesRemaining, NumCapsulesTotal, GetCapsulesToVisualize(husIndex), GetAllRemainingItemsInMachine(husIndex), GetMachineCompleteRewardViewData(), GetSeeAllViewData());
    }

    public string GetMachineReference()
    {
        return machineModel.Reference;
    }

    public ItemAmount GetCost()
    {
        // The cost is looked up by how many capsules have been drawn so far: the first pull uses
        // 0, the next 1, and so on.
        return machineModel.GetCost(NumCapsulesDrawn);
    }

    public bool UserCanAffordToPullItem(User user)
    {   
        ItemAmount cost = GetCost();
        return user.CanAfford(cost.ItemReference, cost.Amount);
    }

    public bool AnyItemsLeftInMachine()
    {
        return NumCapsulesRemaining > 0;
    }

    /// <summary>
    /// Debits user with cost spent to reveal item, grants item, and returns item granted
    /// </summary>
    public PullItemResult? PullItem(User user, int husIndex, IEvent associatedEventForLoggingPurposes = null, UnityAction doAfterDebitUser = null)
    {   
        // Both guards run before anything is logged or charged, so a failed check leaves the user
        // and machine untouched.
        if (!UserCanAffordToPullItem(user) || !AnyItemsLeftInMachine()) return null;
        // Cost is read before RecordCapsuleGranted adds a claim, because NumCapsulesDrawn, and
        // with it the price, grows by one afterwards.
        ItemAmount cost = GetCost();
        TransactionData usageTransactionData = new TransactionData("finigacha_spend", machineModel.Reference);
        // The spend record logs the count before this pull and the grant record logs the count
        // after it: with 5 left, these are 5 and 4.
        usageTransactionData.Data.SetAmountBeforeEvent(NumCapsulesRemaining);
        TransactionData grantTransactionData = new TransactionData("finigacha_reward_receive", machineModel.Reference);
        grantTransactionData.Data.SetAmountBeforeEvent(NumCapsulesRemaining - 1);
        // Both records are tagged with the event only when it is a FlashEvent configured for this
        // same machine.
        if (associatedEventForLoggingPurposes != null && associatedEventForLoggingPurposes is FlashEvent && ((FlashEvent)associatedEventForLoggingPurposes).FinigachaEventMachineReference == machineModel.Reference)
        {
            usageTransactionData.Data.SetEventClass("finigacha_event").SetEventReference(associatedEventForLoggingPurposes.Reference);
            grantTransactionData.Data.SetEventClass("finigacha_event").SetEventReference(associatedEventForLoggingPurposes.Reference);
        }
        GrantedRewards grantedRewards = null;
        GiftBoxHelper.GiftboxChosenReward? chosenRewardForDemoFinigacha = null;
        bool success = false;
        using (Transaction transaction = new Transaction())
        {
            // If Consume fails, nothing is drawn or granted, the transaction is still committed,
            // and the method returns null below.
            success = user.Consume(cost.ItemReference, usageTransactionData, cost.Amount);
            if (success)
            {
                // Runs only after a successful charge and before the capsule is drawn.
                doAfterDebitUser.SafeInvoke();

                // Variable is used to determine what to give out.
                chosenRewardForDemoFinigacha = GiftBoxHelper.ChooseRandomReward(cachedRemainingCapsules, Gilbert.Rand, rewardAmount =>
                    GiftBoxHelper.ScaleSoftCurrency(rewardAmount, husIndex, machineModel.RewardSoftCurrencyScalingMod), GetRewardAmountForCapsule);

                // The draw above was given GetRewardAmountForCapsule and ScaleSoftCurrency with
                // this machine's modifier and husIndex, the same inputs
                // GetItemInsideUnopenedCapsule uses for previews. The claim is persisted and the
                // caches updated before the grant call.
                RecordCapsuleGranted(chosenRewardForDemoFinigacha.Value, husIndex);

                GiftBoxHelper.GiftboxChosenReward chosenReward = chosenRewardForDemoFinigacha.Value;
                ItemAmountWithData reward = chosenReward.Reward;

                // Sets the reference for what was granted into the grant transaction data var.
                grantTransactionData.Data.SetName(reward.ItemReference);

                // Grants the user the item associated with the capsule.
                grantedRewards = user.Grant(reward, grantTransactionData);
            }
            transaction.Commit();
        }

        if (!success) return null;
        // A charge that succeeded but produced no granted rewards also returns null, while the
        // capsule stays recorded as claimed.
        if (grantedRewards == null || chosenRewardForDemoFinigacha == null) return null;

        GiftBoxHelper.GiftboxChosenReward chosenRewardForMachine = chosenRewardForDemoFinigacha.Value;

        // The reference matches the CapsuleReference used in the view data built by
        // GetCapsulesToVisualize.
        return new PullItemResult(chosenRewardForMachine.ChosenGiftBoxItem.Reference, grantedRewards);

    }

    // the player will have a persistent claim notification (with diff content) if this returns true, and a claim status can be seen on the start finigacha popup.
    // returns false otherwise.
    public bool MachineCompleteRewardClaimable()
    {
        // All three must hold: the model defines a completion reward, no capsules remain, and the
        // reward has not been claimed yet.
        return (machineModel.MachineCompleteReward != null && (NumCapsulesRemaining <= 0) && !playerMachine.MachineCompleteRewardHasBeenClaimed); 
    }

    // Returns null if the reward can't be claimed right now (based on model).
    public GrantedRewards ClaimMachineCompleteReward(User user, IEvent associatedEventForLoggingPurposes = null)
    {   
        // Passing this check means the model has a completion reward, and a second claim after
        // recording returns null here.
        if (!MachineCompleteRewardClaimable()) return null;
        ItemAmountWithData reward = GetMachineCompleteReward();
        TransactionData grantTransactionData = new TransactionData("finigacha_bonus_reward_receive", machineModel.Reference);
        // The logged remaining count is 0 here, since claiming requires an empty machine.
        grantTransactionData.Data.SetName(reward.ItemReference).SetAmountBeforeEvent(NumCapsulesRemaining);
        if (associatedEventForLoggingPurposes != null && associatedEventForLoggingPurposes is FlashEvent && ((FlashEvent)associatedEventForLoggingPurposes).FinigachaEventMachineReference == machineModel.Reference)
        {
            grantTransactionData.Data.SetEventClass("finigacha_event").SetEventReference(associatedEventForLoggingPurposes.Reference);
        }
        GrantedRewards grantedRewards = null; 
        using (Transaction transaction = new Transaction())
        {
            grantedRewards = user.Grant(reward, grantTransactionData);
            // The record stores the item and amount actually granted, which
            // GetMachineCompleteRewardViewData later shows instead of the model's current reward.
            PlayerFinigachaClaimedReward claimedRecord = new PlayerFinigachaClaimedReward(string.Empty, reward.ItemReference, reward.Amount);
            playerMachine.RecordMachineCompleteRewardClaimed(claimedRecord);
            playerMachine.UpdateLastUseTimeToNow();
            writeMachine();
            transaction.Commit();
        }
        return grantedRewards;
    }

    public T GetAsset<T>(string assetName) where T : UnityEngine.Object
    {
        return machineModel.GetAsset<T>(assetName);
    }

    public void DebugResetProgress(int userHusIndex)
    {
        // The player state is reset and written first, so PopulateCaches rebuilds from the cleared
        // claims.
        playerMachine.DebugResetProgress();
        writeMachine();
        PopulateCaches(userHusIndex);
    }

    private ItemAmountWithData GetMachineCompleteReward()
    {
        if (machineModel.MachineCompleteReward == null) return null;
        // Both the claim and the unclaimed preview get the reward through this method, so they
        // show the same item.
        return machineModel.MachineCompleteReward.ReplacedByAltIfNeeded();
    }

    private void RecordCapsuleGranted(GiftBoxHelper.GiftboxChosenReward chosenReward, int husIndex)
    {
        // The record keeps the capsule reference, which PopulateClaimedCapsulesCaches matches on
        // when caches are rebuilt, along with the granted item and amount.
        PlayerFinigachaClaimedReward playerFinigachaClaimedReward = new PlayerFinigachaClaimedReward(chosenReward.ChosenGiftBoxItem.Reference, chosenReward.Reward.ItemReference, chosenReward.Reward.Amount);
        playerMachine.AddClaimedReward(playerFinigachaClaimedReward);
        playerMachine.UpdateLastUseTimeToNow();
        writeMachine();
        // Removes by reference rather than by instance, so any remaining capsule sharing that
        // reference also leaves the pool.
        cachedRemainingCapsules.RemoveAll(giftboxItem => giftboxItem.Reference == chosenReward.ChosenGiftBoxItem.Reference);
        cachedClaimedCapsulesDict[chosenReward.ChosenGiftBoxItem] = true;
        cachedClaimedRewardsByCapsule[chosenReward.ChosenGiftBoxItem] = playerFinigachaClaimedReward;
        // Odds are recomputed because the remaining pool shrank, and the odds caches are built
        // from cachedRemainingCapsules.
        PopulateOddsCaches(husIndex);
    }

    private List<FinigachaCapsuleViewData> GetCapsulesToVisualize(int husIndex)
    {
        // Claimed capsules go to the second list only when DisplayEarnedItemsAtEndOfList is set;
        // otherwise they stay in pool order among the unclaimed ones.
        var unclaimedCapsules = new List<FinigachaCapsuleViewData>();
        var claimedCapsules = new List<FinigachaCapsuleViewData>();
       
        //Model display type
        List<GiftBoxItem> filteredCapsules = null;
        switch(machineModel.RewardsListVisualStyle)
        {
            case FinigachaMachine.RewardsVisualStyle.All:
                filteredCapsules = allCapsulesInPool;
                break;

            case FinigachaMachine.RewardsVisualStyle.Featured:
                filteredCapsules = allCapsulesInPool.FindAll(capsule => capsule.FeatureInFinigachaMachine);
                break;

            case FinigachaMachine.RewardsVisualStyle.Rarity:
                // Capsules are sorted by ascending weight and indices 0 through
                // NumRewardsToShowForRarityVisualStyle - 1 are kept, clamped to the pool. With 10
                // capsules and a setting of 3, that is the three lightest; a setting of 0 or less
                // still keeps index 0, one capsule.
                filteredCapsules = allCapsulesInPool
                    .Sorted(GenericComparer<GiftBoxItem, float>.Ascending(capsule => capsule.Weight))
                    .SliceInclusive(0, Mathf.Clamp(machineModel.NumRewardsToShowForRarityVisualStyle - 1, 0, allCapsulesInPool.Count - 1));
                break;
            default:
                break;
        }

        // instantiate vis based on filteredCapsules
        foreach (GiftBoxItem capsule in filteredCapsules)
        {
            bool capsuleClaimed = cachedClaimedCapsulesDict[capsule];
            // Claimed capsules show the recorded reward, and unclaimed ones show the current
            // preview of their contents.
            ItemAmountWithData capsuleReward = GetItemThatPlayerGotFromOrWillGetFromCapsule(capsule, husIndex);
            FinigachaCapsuleViewData vis = new FinigachaCapsuleViewData(capsule.Reference, capsuleReward, capsuleClaimed, ShouldHighlightItem(capsuleReward));
            if (capsuleClaimed && machineModel.DisplayEarnedItemsAtEndOfList)
            {
                claimedCapsules.Add(vis);
            }
            else
            {
                unclaimedCapsules.Add(vis);
            }
        }
        // unclaimedCapsules is passed first, then claimedCapsules.
        return Gilbert.ConcatLists(unclaimedCapsules, claimedCapsules);
    }

    private List<ItemAmountWithData> GetAllRemainingItemsInMachine(int husIndex)
    {
        // Follows the order of cachedRemainingCapsules and keeps repeated items, unlike the
        // deduplicated see-all grouping.
        return cachedRemainingCapsules.Map(capsule => GetItemThatPlayerGotFromOrWillGetFromCapsule(capsule, husIndex));
    }

    private FinigachaCapsuleViewData? GetMachineCompleteRewardViewData()
    {
        // Once claimed, the view uses the recorded item and amount, so later changes to the
        // model's completion reward do not alter what is shown.
        bool machineCompleteRewardClaimed = playerMachine.MachineCompleteRewardHasBeenClaimed;
        ItemAmountWithData machineCompleteRewardViewData = null;
        if (machineCompleteRewardClaimed)
        {
            PlayerFinigachaClaimedReward claimedReward = playerMachine.MachineCompleteClaimedReward;
            machineCompleteRewardViewData = new ItemAmountWithData(claimedReward.ItemReference, claimedReward.AmountRewarded);
        }
        else
        {
            machineCompleteRewardViewData = GetMachineCompleteReward();
        }
        // Null only when the reward is unclaimed and the model has no completion reward.
        if (machineCompleteRewardViewData == null) return null;
        return new FinigachaCapsuleViewData(null, machineCompleteRewardViewData, machineCompleteRewardClaimed, highlighted: false); // NOTE, if the layout/presence of the explicit MC reward changes at all, this will need to change.
    }

    private List<FinigachaSeeAllViewSectionData> GetSeeAllViewData()
    {
        // No sections are built when the see-all view is disabled or has no sort type.
        if (!machineModel.SeeAllViewEnabled || machineModel.SeeAllViewSortType == FinigachaMachine.SeeAllSortType.None) return null;
        bool showOdds = machineModel.SeeAllViewShowOdds;
        List<FinigachaSeeAllViewSectionData> sectionData = new List<FinigachaSeeAllViewSectionData>();
        foreach (Item.Types itemType in cachedRemainingItemsByRarityByType.Keys)
        {
            // For all sort types, need the set of all remaining reference ids for the item type
            List<string> allRemainingReferencesForItemType = cachedRemainingItemsByRarityByType[itemType].Values.AsList().Flatten();

            // needed for itemType sort type sections
            bool needNumAndTotalWeightForItemTypeSortType = machineModel.SeeAllViewSortType == FinigachaMachine.SeeAllSortType.ItemTypes;
            // Section totals are computed only for the ItemTypes sort; other sorts pass null.
            // Summing over distinct references counts each remaining capsule once, because each
            // cachedOddsByRemainingItem entry already covers every remaining capsule of that item.
            int? numLeft = needNumAndTotalWeightForItemTypeSortType
                ? allRemainingReferencesForItemType.Map(itemRef => cachedOddsByRemainingItem[itemRef].NumLeft).Sum()
                : (int?)null;
            // The section weight is the sum of its items' odds, so a type holding items with odds
            // 0.5 and 0.25 shows 0.75; it is null when odds are hidden.
            float? totalWeight = (needNumAndTotalWeightForItemTypeSortType && showOdds) 
                ? allRemainingReferencesForItemType.Map(itemRef => cachedOddsByRemainingItem[itemRef].Odds).Sum()
                : (float?)null;

            // Build section row data
            List<FinigachaSeeAllViewRowData> sectionRowData = null;
            switch (machineModel.SeeAllViewSortType)
            {
                case FinigachaMachine.SeeAllSortType.AllItemsByType:
                    // One row per remaining item, highest rarity first, with its count left and,
                    // if enabled, its odds.
                    sectionRowData = allRemainingReferencesForItemType
                        .Sorted(GenericComparer<string, int>.Descending(itemRef => ItemStore.Get(itemRef).Rarity.SortingIndex()))
                        .Map(itemRef => new FinigachaSeeAllViewRowData(ItemStore.Get(itemRef).Name, cachedOddsByRemainingItem[itemRef].NumLeft, showOdds ? cachedOddsByRemainingItem[itemRef].Odds : (float?)null));
                    break;
                case FinigachaMachine.SeeAllSortType.ItemTypes:
                    // ItemTypes sections carry only the totals computed above and leave the rows
                    // null.
                    break;
                case FinigachaMachine.SeeAllSortType.ItemRaritiesByType:
                    // One row per rarity within the type, highest first, with counts and odds
                    // summed over that rarity's items.
                    sectionRowData = cachedRemainingItemsByRarityByType[itemType].Keys
                        .AsList()
                        .Sorted(GenericComparer<Item.Rarities, int>.Descending(rarity => rarity.SortingIndex()))
                        .Map(rarity => new FinigachaSeeAllViewRowData(
                            rarity.DisplayString(),
                            cachedRemainingItemsByRarityByType[itemType][rarity].Map(itemRef => cachedOddsByRemainingItem[itemRef].NumLeft).Sum(),
                            showOdds ? cachedRemainingItemsByRarityByType[itemType][rarity].Map(itemRef => cachedOddsByRemainingItem[itemRef].Odds).Sum() : (float?)null));
                    break;
            }
            // Each remaining item type gets a section, in the dictionary's enumeration order.
            sectionData.Add(new FinigachaSeeAllViewSectionData(itemType.DisplayStringPlural(), numLeft, totalWeight, sectionRowData));
        }
        return sectionData;
    }

    private void PopulateCaches(int husIndex)
    {
        // The claimed caches must be built first, since the odds caches read
        // cachedRemainingCapsules.
        PopulateClaimedCapsulesCaches();
        PopulateOddsCaches(husIndex);
    }

    private void PopulateClaimedCapsulesCaches()
    {
        // All three caches are replaced rather than cleared, so a rebuild starts only from the
        // persisted claims.
        cachedRemainingCapsules = new List<GiftBoxItem>();
        cachedClaimedCapsulesDict = new Dictionary<GiftBoxItem, bool>();
        cachedClaimedRewardsByCapsule = new Dictionary<GiftBoxItem, PlayerFinigachaClaimedReward>();
        foreach (GiftBoxItem capsule in allCapsulesInPool)
        {
            // A capsule counts as claimed when a persisted claim has the same
            // GiftBoxItemReference; the claims are scanned once per capsule.
            PlayerFinigachaClaimedReward matchingClaimedReward = playerMachine.ClaimedRewards.Find(claimedCapsule => claimedCapsule.GiftBoxItemReference == capsule.Reference);
            bool hasBeenClaimed = matchingClaimedReward != null;

            if (!hasBeenClaimed) cachedRemainingCapsules.Add(capsule);
            if (hasBeenClaimed) cachedClaimedRewardsByCapsule[capsule] = matchingClaimedReward;
            cachedClaimedCapsulesDict[capsule] = hasBeenClaimed;
        }
    }

    private void PopulateOddsCaches(int husIndex)
    {
        // Odds use each unopened capsule's preview item, including soft currency scaling for
        // husIndex, paired with the capsule's weight.
        var itemsAndWeights = cachedRemainingCapsules.Map(capsule => new ItemAndWeight(GetItemInsideUnopenedCapsule(capsule, husIndex), capsule.Weight));
        cachedRemainingItemsByRarityByType = GetItemsByRarityByType(itemsAndWeights.Map(itemAndWeight => itemAndWeight.Item));
        cachedOddsByRemainingItem = GetOddsByItem(itemsAndWeights);
    }

    private Dictionary<Item.Types, Dictionary<Item.Rarities, List<string>>> GetItemsByRarityByType(List<ItemAmountWithData> itemPool)
    {
        var retVal = new Dictionary<Item.Types, Dictionary<Item.Rarities, List<string>>>();
        // Deduplicated by item reference, so an item found in several capsules is listed once
        // under its type and rarity.
        foreach (ItemAmountWithData item in itemPool.DistinctBy(item => item.ItemReference))
        {
            if (!retVal.ContainsKey(item.Item.Type)) retVal[item.Item.Type] = new Dictionary<Item.Rarities, List<string>>();
            retVal[item.Item.Type].CreateOrAddToList(item.Item.Rarity, item.ItemReference);
        }
        return retVal;
    }

    private Dictionary<string, OddsAndNumLeft> GetOddsByItem(List<ItemAndWeight> itemPool)
    {
        // The first pass totals the count and weight per item reference and the overall weight,
        // and the second pass divides. Example: capsules of item x weighing 2 and 1 and one of
        // item y weighing 1 give a total of 4, so x gets odds 0.75 with 2 left and y gets 0.25
        // with 1 left. An empty pool yields an empty dictionary without dividing.
        var retVal = new Dictionary<string, OddsAndNumLeft>();

        var tempNumOfItem = new Dictionary<string, int>();
        var tempWeightOfItem = new Dictionary<string, float>();
        var tempTotalWeight = 0f;

        int numAllItemsInPool = itemPool.Count;

        foreach (ItemAndWeight itemAndWeight in itemPool)
        {
            tempNumOfItem.CreateOrAddToCount(itemAndWeight.Item.ItemReference, 1);
            tempWeightOfItem.CreateOrAddToCount(itemAndWeight.Item.ItemReference, itemAndWeight.Weight);
            tempTotalWeight += itemAndWeight.Weight;
        }

        foreach (ItemAndWeight itemAndWeight in itemPool)
        {
            int numOfItem = tempNumOfItem[itemAndWeight.Item.ItemReference];
            float weightOfItem = tempWeightOfItem[itemAndWeight.Item.ItemReference];
            float odds = weightOfItem / tempTotalWeight;
            // A repeated item is written once per capsule with the same value, leaving one entry
            // per distinct reference.
            retVal[itemAndWeight.Item.ItemReference] = new OddsAndNumLeft(odds, numOfItem);
        }
        return retVal;
    }

    private ItemAmountWithData GetItemThatPlayerGotFromOrWillGetFromCapsule(GiftBoxItem capsule, int husIndex)
    {
        // Relies on cachedClaimedCapsulesDict having an entry for the capsule, which holds for
        // every capsule in allCapsulesInPool.
        bool capsuleClaimed = cachedClaimedCapsulesDict[capsule];
        if (capsuleClaimed) return GetItemThatPlayerGotFromCapsule(capsule);
        return GetItemInsideUnopenedCapsule(capsule, husIndex);
    }

    private ItemAmountWithData GetItemThatPlayerGotFromCapsule(GiftBoxItem capsule)
    {
        // Returns the amount recorded at draw time, so later changes to scaling or husIndex do not
        // change it.
        PlayerFinigachaClaimedReward claimedCapsuleData = cachedClaimedRewardsByCapsule[capsule];
        return new ItemAmountWithData(claimedCapsuleData.ItemReference, claimedCapsuleData.AmountRewarded);
    }

    private ItemAmountWithData GetItemInsideUnopenedCapsule(GiftBoxItem capsule, int husIndex)
    {
        // The amount comes from GetRewardAmountForCapsule before any alternate replacement, and
        // scaling applies only when the resulting reference is soft currency.
        var rewardItem = new ItemAmountWithData(capsule.Reward, GetRewardAmountForCapsule(capsule), null, capsule.AlternateRewardReference, null).ReplacedByAltIfNeeded();
        // handle soft currency scaling
        if (rewardItem.ItemReference == "soft_currency")
        {
            return rewardItem.WithNewAmount(GiftBoxHelper.ScaleSoftCurrency(rewardItem.Amount, husIndex, machineModel.RewardSoftCurrencyScalingMod));
        }
        return rewardItem;
    }

    /// <summary>
    /// This is also the amount function handed to the random draw in PullItem, so drawn and
    /// previewed amounts start from the same number.
    /// </summary>
    private int GetRewardAmountForCapsule(GiftBoxItem capsule)
    {
        // Currently only does minimum.
        return capsule.Min;
    }

    private bool ShouldHighlightItem(ItemAmountWithData item)
    {
        // Highlights items whose rarity sorts at or above the model's minimum highlighted rarity,
        // compared by SortingIndex.
        return item.Item.Rarity.SortingIndex() >= machineModel.HighlightedRewardsMinRarity.SortingIndex();
    }
}
