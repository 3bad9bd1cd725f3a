/*
 * Reports the end of a league season: the tier change, the player's result and any reward.
 * Initialize fills every element from the rollover data and keeps the non-box reward. The close
 * action animates that reward through the obtain-rewards view before dismissing; without such a
 * reward, closing dismisses directly.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View;

public class LeagueSeasonResultsModal: GenericModal {
  [SerializeField] Image previousTierIcon;
  [SerializeField] Image newTierIcon;
  [SerializeField] Image upArrow;
  [SerializeField] Image downArrow;
  [SerializeField] Text newTierText;
  [SerializeField] Text tierChangeText;
  [SerializeField] Text resultText;
  [SerializeField] GameObject godRays;
  [SerializeField] GameObject rewardSection;
  [SerializeField] ItemAmountDisplay boxReward;
  [SerializeField] ItemAmountDisplay nonBoxReward;
  [SerializeField] SpriteDictionary tierIcons;
  [SerializeField] JButton closeButton;

  private ItemAmount rewardToAnimate;

  public void Initialize(LeaguesHelper.LeagueSeasonRolloverData data, UnityAction closeAction) {
    SetCloseAndBackButtonAction(delegate { OnCloseButton(closeAction); });

    // The sign of TierIndexDelta picks the layout. Positive shows the up arrow and god rays,
    // negative shows the down arrow, and zero hides the previous tier icon so only the new tier
    // shows.
    bool promoted = data.TierIndexDelta > 0;
    bool demoted = data.TierIndexDelta < 0;
    bool stayed = data.TierIndexDelta == 0;

    previousTierIcon.sprite = data.PrevTier.Icon(tierIcons);
    newTierIcon.sprite = data.NewTier.Icon(tierIcons);

    previousTierIcon.gameObject.SetActive(!stayed);
    upArrow.gameObject.SetActive(promoted);
    downArrow.gameObject.SetActive(demoted);
    godRays.SetActive(promoted);

    string tierChangeTextKey;
    if (promoted) {
      tierChangeTextKey = "league_season_result_modal.tier_increase";
    } else if (demoted) {
      tierChangeTextKey = "league_season_result_modal.tier_decrease";
    } else {
      tierChangeTextKey = "league_season_result_modal.no_tier_change";
    }

    // A player who did not take part gets the no-rank text, but the tier change text still follows
    // the delta.
    if (data.DidNotParticipate) {
      resultText.text = TranslationStore.Format("league_season_result_modal.no_rank");
    } else {
      string resultKey = "league_season_result_modal.result_no_change";
      if (promoted) {
        resultKey = "league_season_result_modal.result_promote";
      } else if (stayed) {
        resultKey = "league_season_result_modal.result_no_change";
      } else if (demoted) {
        resultKey = "league_season_result_modal.result_demote";
      }
      resultText.text = TranslationStore.Format(resultKey, data.PrevTier.Name, data.PrevEndingRank);
    }

    newTierText.text = data.NewTier.Name;
    tierChangeText.text = TranslationStore.Get(tierChangeTextKey);

    //GrantedRewards is guaranteed to have none or one reward
    var rewardFromBox = data.GrantedRewards.GiftBoxRewards?.GetGiftBoxItemAmount(0);
      rewardToAnimate = data.GrantedRewards.GrantedItems.GetBaseItemAmount(0);

    // The reward section is hidden only when there is neither a gift box reward nor a base item.
    // Otherwise both displays are initialized with whatever values were found.
    if (rewardToAnimate == null && rewardFromBox == null) {
      rewardSection.SetActive(false);
    } else {
      rewardSection.SetActive(true);
      boxReward.Initialize(rewardFromBox, TextFormatter.Count);
      nonBoxReward.Initialize(rewardToAnimate, TextFormatter.Count);
    }
  }

  private void OnCloseButton(UnityAction closeAction) {
    if (rewardToAnimate != null) {
      var grantedItems = new ItemAmounts(new [] { rewardToAnimate });
      // Only the base item is animated, flying from the non-box reward display, and the modal
      // dismisses when that view finishes.
      EventManager.Trigger(EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data(new GrantedRewards(grantedItems, null, null), () => Dismiss(closeAction), null, nonBoxReward.ItemRectTransform, true), true);

    } else {
      Dismiss(closeAction);
    }
  }
}
