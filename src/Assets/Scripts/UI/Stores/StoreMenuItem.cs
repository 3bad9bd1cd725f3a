/*
 * Styles a store entry by the currency of its purchase's first output and shows one side's badge,
 * with a particle effect, when a badge applies.
 */
using Model;

using UnityEngine;
using UnityEngine.UI;

using Utilities;

using PromotionStock = System.Collections.Generic.Dictionary<string, string>;

public class StoreMenuItem : StoreMenuItemBase
{
  [Header("Style Specific References")]
  [SerializeField] private ColorDictionary bannerColorsDictionary = null;
  [SerializeField] private GradientDictionary backgroundGradientsDictionary = null;

  [SerializeField] private GradientImage backgroundGradient = null;
  [SerializeField] private Image costBanner = null;

  [SerializeField] private StoreBadges leftBadges = null;
  [SerializeField] private StoreBadges rightBadges = null;

  [SerializeField] private PrefabInstantiator particleEffectInstantiator = null;

  public override void Initialize(Purchase purchase, int itemIdx, int bonus, int savings, StoreBadges.Type badgeType)
  {
    base.Initialize(purchase, itemIdx, bonus, savings, badgeType);

    // Uses the first entry of the output with the user's bonuses, so that output must not be
    // empty.
    var currency = purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].ItemReference;

    costBanner.color = bannerColorsDictionary.Get(currency);
    backgroundGradient.Gradient = backgroundGradientsDictionary.Get(currency);

    // Even indexes ask for the left badge, so index 3 gets the right one.
    InitStoreBadges(badgeType, itemIdx % 2 == 0);
  }

  private void InitStoreBadges(StoreBadges.Type badgeType, bool leftBadge)
  {
    var useThreeColumns = ABTestsNonBoolean.IsState("iap_short_store", ABTests.ABTestState.A);
    StoreBadges activatedBadges = rightBadges;
    string favoredBadge = string.Empty;

    // In state A of the iap_short_store test, the badge side follows index parity and the other
    // side is hidden. In any other state the left side is hidden, the right side is used and the
    // particle key gets the _ThreeColumns suffix.
    if (useThreeColumns) {
      var inactiveBadges = leftBadge ? rightBadges : leftBadges;
      inactiveBadges.gameObject.SetActive(false);
      activatedBadges = leftBadge ? leftBadges : rightBadges;
    }
    else {
      leftBadges.gameObject.SetActive(false);
      favoredBadge = "_ThreeColumns";
    }

    var doesBadgeExist = activatedBadges.Init(badgeType);
    activatedBadges.gameObject.SetActive(doesBadgeExist);
    particleEffectInstantiator.gameObject.SetActive(doesBadgeExist);

    if (doesBadgeExist) {
      // For a Hot badge the key is Hot, or Hot_ThreeColumns outside state A.
      var fullKey = badgeType.ToString() + favoredBadge;
      particleEffectInstantiator.InstantiateByDictionary<Transform>(fullKey);
    }
  }
}
