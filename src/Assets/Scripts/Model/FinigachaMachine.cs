/*
 * Sets up a prize machine loaded from JSON: its draw cost, reward display options, item pool,
 * completion reward and an asset bundle for its content. GetCost prices the next draw from the
 * number of draws already made. It uses a matching piecewise band when bands exist, and otherwise
 * a linear scale of BaseCost passed through Ceiling. GetAllGiftBoxItemsInPool reads the pool from
 * GiftBoxItemStore. PrepareContent loads the bundle only while a Finigacha flash event that points
 * to this machine asks for its content.
 */
using System.Linq;
using VelrilixServices.LitJson;
using System.Collections.Generic;

namespace Model {
  public class FinigachaMachine : IAssetBundleUser {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("cost_item_reference", false)]
    public readonly string CostItemReference;
    [JsonAlias("base_cost", false)]
    public readonly int BaseCost;
    [JsonAlias("cost_scaling_mod", false)]
    public readonly float CostScalingMod;
    [JsonAlias("piecewise_cost", false)]
    public readonly FinigachaMachinePiecewiseCost[] PiecewiseCost;
    [JsonAlias("reward_soft_currency_scaling_mod", false)]
    public readonly float RewardSoftCurrencyScalingMod;
    [JsonAlias("rewards_list_visual_style", false)]
    public readonly RewardsVisualStyle RewardsListVisualStyle;
    [JsonAlias("highlighted_rewards_min_rarity", false)]
    public readonly Item.Rarities HighlightedRewardsMinRarity;
    [JsonAlias("num_rewards_to_show_for_rarity_visual_style", false)]
    public readonly int NumRewardsToShowForRarityVisualStyle;
    [JsonAlias("display_earned_items_at_end_of_list", false)]
    public readonly bool DisplayEarnedItemsAtEndOfList;
    [JsonAlias("see_all_view_enabled", false)]
    public readonly bool SeeAllViewEnabled;
    [JsonAlias("see_all_view_show_odds", false)]
    public readonly bool SeeAllViewShowOdds;
    [JsonAlias("see_all_view_sort_type", false)]
    public readonly SeeAllSortType SeeAllViewSortType;
    [JsonAlias("item_pool_reference", false)]
    public readonly string ItemPoolReference;
    [JsonAlias("machine_complete_reward", false)]
    public readonly ItemAmountWithData MachineCompleteReward;

    /// <summary>
    /// Passed to Ceiling as the rounding interval for scaled costs.
    /// </summary>
    private const int COST_ROUNDING_INTERVAL = 5;

    public enum RewardsVisualStyle {
      None,
      All,
      Featured,
      Rarity
    }

    public enum SeeAllSortType {
      None,
      AllItemsByType,
      ItemTypes,
      ItemRaritiesByType
    }

    [JsonAlias("asset_bundle_name", false)]
    public string AssetBundleName { get; set; }
    [JsonAlias("asset_bundle_version", false)]
    public int AssetBundleVersion { get; set; }

    public FinigachaMachine() { }

    public FinigachaMachine(
      string reference,
      string assetBundleName,
      int assetBundleVersion,
      string costItemReference,
      int baseCost,
      float costScalingMod,
      FinigachaMachinePiecewiseCost[] piecewiseCost,
      float rewardSoftCurrencyScalingMod,
      RewardsVisualStyle 
      rewardsListVisualStyle,
      Item.Rarities highlightedRewardsMinRarity,
      int numRewardsToShowForRarityVisualStyle,
      bool displayEarnedItemsAtEndOfList,
      bool seeAllViewEnabled,
      bool seeAllViewShowOdds,
      SeeAllSortType seeAllViewSortType,
      string itemPoolReference,
      ItemAmountWithData machineCompleteReward) {
      Reference = reference;
      AssetBundleName = assetBundleName;
      AssetBundleVersion = assetBundleVersion;
      CostItemReference = costItemReference;
      BaseCost = baseCost;
      CostScalingMod = costScalingMod;
      PiecewiseCost = piecewiseCost;
      RewardSoftCurrencyScalingMod = rewardSoftCurrencyScalingMod;
      RewardsListVisualStyle = rewardsListVisualStyle;
      HighlightedRewardsMinRarity = highlightedRewardsMinRarity;
      NumRewardsToShowForRarityVisualStyle = numRewardsToShowForRarityVisualStyle;
      DisplayEarnedItemsAtEndOfList = displayEarnedItemsAtEndOfList;
      SeeAllViewEnabled = seeAllViewEnabled;
      SeeAllViewShowOdds = seeAllViewShowOdds;
      SeeAllViewSortType = seeAllViewSortType;
      ItemPoolReference = itemPoolReference;
      MachineCompleteReward = machineCompleteReward;
    }

    public ItemAmount GetCost(int numDrawsSoFar) {
      int costAmt = 0;
      // When PiecewiseCost is null or empty, the scaled formula is used for every draw.
      if (PiecewiseCost != null && PiecewiseCost.Length > 0) {
        costAmt = GetPiecewiseCostAmount(numDrawsSoFar);
      } else {
        costAmt = GetScaledCostAmount(numDrawsSoFar);
      }

      return new ItemAmount(CostItemReference, costAmt);
    }

    public List<GiftBoxItem> GetAllGiftBoxItemsInPool() {
      // Keeps entries whose Id equals ItemPoolReference and whose Weight is above zero, so entries
      // with zero weight never appear in the pool.
      var machineItems = GiftBoxItemStore.All((giftboxItem) => {
        return giftboxItem.Id == ItemPoolReference && giftboxItem.Weight > 0;
      });
      // Caps the list at MAX_CLAIMED_REWARDS entries by keeping indices 0 through
      // MAX_CLAIMED_REWARDS − 1, in store order.
      if (machineItems.Count > PlayerFinigachaMachine.MAX_CLAIMED_REWARDS) {
        return machineItems.SliceInclusive(0, PlayerFinigachaMachine.MAX_CLAIMED_REWARDS - 1);
      } else {
        return machineItems;
      }
    }

    public void PrepareContent() {
      // When no event asks for the content, this does nothing.
      if (ShouldLoadContent()) {
        this.DownloadOrLoadAssetBundle();
      }
    }

    // The content should only be showing during an event.
    private bool ShouldLoadContent() {
      // Matches only Finigacha FlashEvents whose machine reference is this one and whose own
      // ShouldLoadContent returns true. The type check comes first, so the casts that follow never
      // fail.
      return EventHelper.GetAllEvents().Contains((IEvent evnt) => {
        return evnt is FlashEvent &&
                ((FlashEvent)evnt).Type == FlashEvent.Types.Finigacha &&
                ((FlashEvent)evnt).FinigachaEventMachineReference == Reference &&
                evnt.ShouldLoadContent();
      });
    }

    private int GetPiecewiseCostAmount(int numDrawsSoFar) {
      // Bands include both ends and are checked in array order, so when bands overlap the first
      // one listed wins. Example: bands 0–2 costing 10 and 3–5 costing 20 give 20 when
      // numDrawsSoFar is 4.
      foreach (FinigachaMachinePiecewiseCost piecewiseCost in PiecewiseCost) {
        if (numDrawsSoFar >= piecewiseCost.MinPullNumber && 
            numDrawsSoFar <= piecewiseCost.MaxPullNumber) {
          return piecewiseCost.Cost;
        }
      }

      // If we get this far just do default scaling.
      return GetScaledCostAmount(numDrawsSoFar);
    }

    private int GetScaledCostAmount(int numDrawsSoFar) {
      // The cost grows linearly and is computed in float because CostScalingMod is a float.
      // Example: BaseCost 100, CostScalingMod 0.5 and 3 draws give 100 + 100·3·0.5 = 250 before
      // Ceiling with interval 5.
      return (BaseCost + BaseCost * numDrawsSoFar * CostScalingMod).Ceiling(COST_ROUNDING_INTERVAL);
    }
  }
}
