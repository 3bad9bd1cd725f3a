/*
 * Offers to upgrade a just-awarded gift box to the next box type for hard currency, showing
 * side-by-side rewards for the current and upgraded box. Initialize resolves both boxes and their
 * cost, fills the coin, event-point, card-count and rarity sections, and builds the two box
 * decorations for the content animator. The purchase button and dismissal stay locked until the
 * intro animation finishes in OnShowComplete. On purchase, the cost is consumed, upgraded rewards
 * are rolled and granted, and control passes to the box-open view, whose completion callback
 * carries the caller's OnClose.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class GiftboxUpgradeModal : GenericModal
{
  #region Serialized Fields

  [SerializeField]
  private Text titleText;
  [SerializeField]
  private JButton purchaseButton;
  [SerializeField]
  private Text costText;

  [Header("Coin Rewards")]
  [SerializeField]
  private Text curGiftboxSoftCurrencyRewardsText;
  [SerializeField]
  private Text upgradedGiftboxSoftCurrencyRewardsText;

  [Header("Event Point Rewards")]
  [SerializeField]
  private GameObject eventPointRewards;
  [SerializeField]
  private Image eventPointIcon;
  [SerializeField]
  private Text curGiftboxEventPtRewardsText;
  [SerializeField]
  private Text upgradedGiftboxEventPtRewardsText;

  [Header("Card Amount Rewards")]
  [SerializeField]
  private Text curCardAmountText;
  [SerializeField]
  private Text upgradedCardAmountText;

  [Header("Card Rarity Section")]
  [SerializeField]
  private GameObject commonCardsGO;
  [SerializeField]
  private GameObject uncommonCardsGO;
  [SerializeField]
  private GameObject rareCardsGO;
  [SerializeField]
  private GameObject epicCardsGO;
  [SerializeField]
  private Text commonCardsAmount;
  [SerializeField]
  private Text uncommonCardsAmount;
  [SerializeField]
  private Text rareCardsAmount;
  [SerializeField]
  private Text epicCardsAmount;

  [Header("Top Decorations")]
  [SerializeField]
  private PrefabInstantiator curGiftboxInstantiator;
  [SerializeField]
  private PrefabInstantiator upgradeGiftboxInstantiator;

  [Header("Animator")]
  [SerializeField]
  private GiftboxUpgradeModalAnimator contentAnimator;

  #endregion

  /// <summary>
  /// Stored so the close lambda and UpgradeGiftboxClicked read the values from the latest
  /// Initialize.
  /// </summary>
  private Data data;
  private int upgradeCost;
  private GiftBox curGiftbox;
  private GiftBox upgradeGiftbox;
  /// <summary>
  /// True once the intro animation has completed. It keeps later showings from replaying the intro
  /// and makes them only restart the arrow float.
  /// </summary>
  private bool introAnimShown;

  public void Initialize(Data data)
  {
    this.data = data;
    curGiftbox = GiftBoxStore.Get(data.AwardedGiftbox);
    // The upgraded box is defined by the current box's UpgradeResult, so both sections compare
    // that pair and the price comes from the current box.
    upgradeGiftbox = curGiftbox.UpgradeResult;
    upgradeCost = curGiftbox.UpgradeCost;

    titleText.text = TranslationStore.Format("giftbox_upgrade_modal.title", upgradeGiftbox.TypeName);
    costText.text = TextFormatter.Cash(upgradeCost);

    SetCloseAndBackButtonAction(() => Dismiss(this.data.OnClose));
    purchaseButton.SetAction(UpgradeGiftboxClicked);

    InitRewardInfoSection();
    InitCardRaritySection();
    InitDecorations();

    introAnimShown = false;
    purchaseButton.Interactable = false;
    // The modal cannot be closed during the intro; OnShowComplete re-enables closing and purchase
    // once the animation callback fires.
    Dismissability = ModalDismissability.NotDismissable;

    MillionaireLogger.Instance.GiftboxUpgradeModalAppear(curGiftbox.Reference, this.data.MatchId);
  }

  protected override void BeforeShow()
  {
    // Only runs on a showing after the intro has already played, such as returning after another
    // modal hid this one, and restarts just the looping arrow animation.
    if (introAnimShown)
    {
      contentAnimator.StartArrowFloatAnimation();
    }
  }

  protected override void OnShowComplete()
  {
    if (introAnimShown)
      return;

    contentAnimator.StartAnimations(() =>
    {
      introAnimShown = true;
      Dismissability = ModalDismissability.Dismissable;
      purchaseButton.Interactable = true;
    });
  }

  private void UpgradeGiftboxClicked()
  {
    var user = Millionaire.Instance.User;

    // When the player cannot afford the upgrade, it opens the mini store for hard currency and
    // returns without dismissing, so the modal is still there afterwards.
    if (!user.CanAfford("hard_currency", upgradeCost))
    {
      var miniStoreData = new MiniStoreData("hard_currency", "giftbox_upgrade",
        TranslationStore.Get("store.mini.results_out_of_currency_message.giftbox_upgrade"));
      var toStoreData = new GoToStoreData(miniStoreData);
      EventManager.Trigger(EventKeys.GoToStore, toStoreData);
      return;
    }

    // Logging location is the collection event's own reference when an event applies to specific
    // stages only. For no event, or an event covering all campaign stages, the stage reference is
    // used.
    var locationRef = data.CollectionEvent != null && !data.CollectionEvent.AffectsAllCampaignStages
      ? data.CollectionEvent.GetLoggingReference()
      : data.StageRef;
    var spendTransaction = new TransactionData("gift_box_upgrade_spend", locationRef);
    spendTransaction.Data.SetGiftbox(upgradeGiftbox.Reference).SetBoxId(data.MatchId);

    if (data.CollectionEvent != null)
      spendTransaction.Data.SetEventReference(data.CollectionEvent.GetLoggingReference())
          .SetEventClass(data.CollectionEvent.GetLoggingClass());

    // Currency is consumed before any rewards are rolled or granted.
    user.Consume("hard_currency", spendTransaction, upgradeCost);

    // Box level depends on both the stage and the player's level and is passed to the reward roll
    // along with the event and an int hash of the match id.
    var level = GiftBoxHelper.GetGiftboxLevelBasedOnStage(data.StageRef, Millionaire.Instance.User.Level);
    var getRewards = upgradeGiftbox.GetRewardsAndRecordBoxOpened(level, data.CollectionEvent, data.MatchId.GetHashCode());

    var getRewardsTransaction = new TransactionData("gift_box_reward_receive", data.StageRef);
    getRewardsTransaction.Data.SetGiftbox(upgradeGiftbox.Reference).SetBoxId(data.MatchId).SetLocation(data.Location).SetMatchId(data.MatchId);

    GrantedItems grantedItems = user.Grant(getRewards.ItemsToGrant, getRewardsTransaction).GrantedItems;
    // Attaches the potential extra cards from the roll to the granted items so they travel with
    // the rewards into the box-open view.
    grantedItems.SetAdditionalData(
      new GrantedItems.AdditionalDataBundle.Builder()
        .PotentialExtraGiftBoxCards(getRewards.PotentialExtraCards)
        .Build()
    );

    LoggingDataHelper.RecordGiftboxTransaction(getRewardsTransaction, data.CollectionEvent);

    // MARK: Upgraded box should not count as a new giftbox gotten for player's tracking to upgrade.
    if (data.AffectedGiftboxCell == null)
      PlayerGoalHelper.RecordWinGiftBox(upgradeGiftbox.Reference);

    // Wraps the granted items under the upgraded box's reference, in the shape the box-open view
    // consumes.
    var rewards = new GrantedRewards(new ItemAmounts(), giftBoxRewards: new GiftBoxRewards());
    rewards.GiftBoxRewards.AddRewards(upgradeGiftbox.Reference, grantedItems);
    // Runs when the box-open view finishes. It empties the originating cell, if any, then raises
    // GiftboxUpgraded carrying OnClose, so the caller's close action travels through that event
    // rather than through this modal's Dismiss.
    var boxOpenData = new BoxOpenView.Data(rewards, data.StageRef, () =>
    {
      if (data.AffectedGiftboxCell != null)
        data.AffectedGiftboxCell.ForceEmptyCell();
      EventManager.Trigger(EventKeys.GiftboxUpgraded, data.OnClose);
    });
    EventManager.Trigger(EventKeys.ShowBoxOpenView, boxOpenData);

    // Dismissed without a callback because OnClose is deferred to the box-open completion above.
    Dismiss();
  }

  #region Rewards Section Handling

  // MARK: - Reward Info Section Methods
  private void InitRewardInfoSection()
  {
    InitSoftCurrencyRewardsInfo();
    InitEventPointsRewardsInfo();
    InitCardAmountsRewardInfo();
  }

  private void InitSoftCurrencyRewardsInfo()
  {
    // Coin ranges are scaled by the stage's index and each box's own CoinScaleMod, so both boxes
    // are shown at the values for this stage.
    var stageIndex = StageStore.GetIndex(data.StageRef);

    var curBoxMinCoins = GiftBoxHelper.ScaleSoftCurrency(curGiftbox.MinSoftCurrency, stageIndex, curGiftbox.CoinScaleMod);
    var curBoxMaxCoins = GiftBoxHelper.ScaleSoftCurrency(curGiftbox.MaxSoftCurrency, stageIndex, curGiftbox.CoinScaleMod);
    curGiftboxSoftCurrencyRewardsText.text = TextFormatter.Range(TextFormatter.Cash(curBoxMinCoins, 2), TextFormatter.Cash(curBoxMaxCoins, 2));

    var upgradedBoxMinCoins = GiftBoxHelper.ScaleSoftCurrency(upgradeGiftbox.MinSoftCurrency, stageIndex, upgradeGiftbox.CoinScaleMod);
    var upgradedBoxMaxCoins = GiftBoxHelper.ScaleSoftCurrency(upgradeGiftbox.MaxSoftCurrency, stageIndex, upgradeGiftbox.CoinScaleMod);
    upgradedGiftboxSoftCurrencyRewardsText.text = TextFormatter.Range(TextFormatter.Cash(upgradedBoxMinCoins, 2), TextFormatter.Cash(upgradedBoxMaxCoins, 2));
  }

  private void InitEventPointsRewardsInfo()
  {
    // The event-point row appears only when an event exists, both the current and upgraded box
    // have point definitions in it, and the event guarantees gift box points. Otherwise it is
    // hidden and nothing else is filled.
    var shouldHaveEventPtRewards = data.CollectionEvent != null &&
           data.CollectionEvent.GetCollectionGiftBoxPointsForReference(curGiftbox.Reference) != null &&
           data.CollectionEvent.GetCollectionGiftBoxPointsForReference(upgradeGiftbox.Reference) != null &&
           data.CollectionEvent.GuaranteeGiftBoxPoints;
    eventPointRewards.SetActive(shouldHaveEventPtRewards);

    if (!shouldHaveEventPtRewards) return;

    eventPointIcon.sprite = data.CollectionEvent.Icon;

    var userLevel = Millionaire.Instance.User.Level;
    var stageIndex = StageStore.GetIndex(data.StageRef);
    
    var minCurPts = data.CollectionEvent.MinCollectionPointsFromGiftBox(curGiftbox.Reference, stageIndex, userLevel);
    var maxCurPts = data.CollectionEvent.MaxCollectionPointsFromGiftBox(curGiftbox.Reference, stageIndex, userLevel);
    curGiftboxEventPtRewardsText.text = TextFormatter.Range(minCurPts, maxCurPts);

    var minUpgradedPts = data.CollectionEvent.MinCollectionPointsFromGiftBox(upgradeGiftbox.Reference, stageIndex, userLevel);
    var maxUpgradedPts = data.CollectionEvent.MaxCollectionPointsFromGiftBox(upgradeGiftbox.Reference, stageIndex, userLevel);
    upgradedGiftboxEventPtRewardsText.text = TextFormatter.Range(minUpgradedPts, maxUpgradedPts);
  }

  private void InitCardAmountsRewardInfo()
  {
    curCardAmountText.text = TextFormatter.Count(curGiftbox.ItemCount);
    upgradedCardAmountText.text = TextFormatter.Count(upgradeGiftbox.ItemCount);
  }

  #endregion

  #region Card Rarity Section Handling

  private void InitCardRaritySection()
  {
    // RarityMins indices 0, 1 and 2 hold the guaranteed minimum uncommon, rare and epic cards. For
    // example, {0, 2, 1} shows "2 rare" and "1 epic" and hides common and uncommon.
    var hasUncommon = upgradeGiftbox.RarityMins[0] > 0;
    var hasRare = upgradeGiftbox.RarityMins[1] > 0;
    var hasEpic = upgradeGiftbox.RarityMins[2] > 0;
    // The common row is shown only when no higher rarity is guaranteed, and it always reads 1.
    var hasCommon = !hasUncommon && !hasRare && !hasEpic;

    commonCardsGO.SetActive(hasCommon);
    uncommonCardsGO.SetActive(hasUncommon);
    rareCardsGO.SetActive(hasRare);
    epicCardsGO.SetActive(hasEpic);

    if (hasCommon)
      commonCardsAmount.text = $"{1} {TranslationStore.Get("item.card.common")}";

    if (hasUncommon)
      uncommonCardsAmount.text = $"{upgradeGiftbox.RarityMins[0]} {TranslationStore.Get("item.card.uncommon")}";

    if (hasRare)
      rareCardsAmount.text = $"{upgradeGiftbox.RarityMins[1]} {TranslationStore.Get("item.card.rare")}";

    if (hasEpic)
      epicCardsAmount.text = $"{upgradeGiftbox.RarityMins[2]} {TranslationStore.Get("item.card.epic")}";
  }

  #endregion

  private void InitDecorations()
  {
    // Each decoration box is built for its box type and stage, and its GiftBoxAnimator is handed
    // to the content animator that drives the intro.
    Box curBox = curGiftboxInstantiator.Instantiate<Box>();
    curBox.Initialize(curGiftbox.Reference, data.StageRef);
    var curBoxAnimator = curBox.gameObject.GetComponent<GiftBoxAnimator>();

    Box upgradedBox = upgradeGiftboxInstantiator.Instantiate<Box>();
    upgradedBox.Initialize(upgradeGiftbox.Reference, data.StageRef);
    var upgradedBoxAnimator = upgradedBox.gameObject.GetComponent<GiftBoxAnimator>();

    contentAnimator.Initialize(curBoxAnimator, upgradedBoxAnimator);
  }

  public struct Data
  {
    public readonly string AwardedGiftbox;
    public readonly GiftBoxCell AffectedGiftboxCell;
    public readonly string StageRef;
    public readonly CollectionEvent CollectionEvent;
    public readonly string MatchId;
    public readonly string Location;

    public readonly UnityEngine.Events.UnityAction OnClose;

    public Data(string giftboxRef, GiftBoxCell affectedCell, string stageRef, CollectionEvent collectionEvent, string matchId, string location, UnityEngine.Events.UnityAction onClose)
    {
      AwardedGiftbox = giftboxRef;
      AffectedGiftboxCell = affectedCell;
      StageRef = stageRef;
      CollectionEvent = collectionEvent;
      MatchId = matchId;
      Location = location;
      OnClose = onClose;
    }
  }
}
