/*
 * Shows the general VIP upsell or renewal modal. The Type picks which description and duration
 * translation keys are used and is also logged. The ShowReason is logged on appearance and click,
 * and for the upsell and renew prompts only it is also reported to VIPHelper. The tier's benefits
 * are laid out across the serialized rows. VipUpsellModalData carries these settings, a
 * caller-supplied cost label and three optional callbacks; SetCallbacks can replace the callbacks
 * after construction, and the result and cancel paths read them from the stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Model;

using UnityEngine;
using UnityEngine.UI;

using Utilities;

using View;

public class VipUpsellModal : VipPurchaseModal<VipUpsellModalData>
{
  public enum Type
  {
    Default,
    Renew
  }

  public enum ShowReason
  {
    UpsellPrompt,
    ShopBannerTapped,
    ShopNoAdsBannerTapped,
    RenewPrompt
  }

  [SerializeField] private JButton buyButton = null;
  [SerializeField] private Text mainDescriptionText = null;
  [SerializeField] private Text durationText = null;

  [Header("Benefits Display:")]
  [SerializeField] private List<MultiPrefabInstantiator> benefitsRows = null;

  private VipUpsellModalData data;

  protected override void OnInitialized(VipUpsellModalData data)
  {
    this.data = data;

    SetCloseAndBackButtonAction(() => Dismiss(data.OnCancel));
    SetUpDescriptions();
    SetUpBuyButton();
    SetUpBenefitsDisplay();

    ReportModalShown(data.VipPurchaseData.ProductNameForLogging, data.ShowReason, data.Type);
  }

  protected override void OnPurchaseSuccess()
  {
    data.OnPurchaseSuccess.SafeInvoke();
  }

  protected override void OnPurchaseFailure()
  {
    data.OnPurchaseFailure.SafeInvoke();
  }

  private void SetUpDescriptions()
  {
    // Only Default and Renew are handled; any other value leaves both texts as they were.
    switch (data.Type) {

      case Type.Default:
        SetUpDescriptionForDefaultUpsell();
        break;

      case Type.Renew:
        SetUpDescriptionForRenew();
        break;
    }
  }

  private void SetUpDescriptionForDefaultUpsell()
  {
    mainDescriptionText.text = TranslationStore.Get("vip.upsell_modal.upsell_description.default");

    var days = data.VipPurchaseData.VipProduct.Duration.Days;
    durationText.text = TranslationStore.Format("vip.upsell_modal.time_amount.default", days);
  }

  private void SetUpDescriptionForRenew()
  {
    mainDescriptionText.text = TranslationStore.Get("vip.upsell_modal.upsell_description.renew");

    var days = data.VipPurchaseData.VipProduct.Duration.Days;
    durationText.text = TranslationStore.Format("vip.upsell_modal.time_amount.renew", days);
  }

  private void SetUpBuyButton()
  {
    // The label is the caller-provided CostText rather than a price read from the purchase.
    buyButton.Label.text = data.CostText;
    buyButton.SetAction(() =>
                        {
                          VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.VipModalClick(data.VipPurchaseData.ProductNameForLogging, EnumExtensions.LoggingReference(data.ShowReason), EnumExtensions.LoggingReference(data.Type));
                          // Unlike the click log, the purchase source carries only the Type:
                          // "vip_" plus its logging reference.
                          BuyButtonClick(data.VipPurchaseData, "vip_" + EnumExtensions.LoggingReference(data.Type));
                        });
  }

  private void SetUpBenefitsDisplay()
  {
    // Every row is emptied and hidden first, so rows from an earlier setup stay hidden unless they
    // receive benefits.
    DestroyAllBenefitGraphics();

    var benefits = data.VipPurchaseData.VipProduct.VIPTier.Benefits.ToArray();
    // Each row takes half the benefit count, rounded up: 5 benefits give 3 per row, so rows of 3
    // and 2, and 4 benefits give rows of 2 and 2. With no benefits this is 0 and the loop never
    // runs.
    var numBenefitsPerRow = Mathf.CeilToInt(benefits.Length / 2.0f);

    var rowIndex = 0;
    // Needs at least one entry in benefitsRows; the first row is shown even when no benefits are
    // placed.
    var benefitsRowToInstantiate = benefitsRows[ rowIndex ];
    benefitsRowToInstantiate.gameObject.SetActive(true);

    foreach (var benefit in benefits) {
      // A null InstantiatedObjects counts as a row with room. Once a row is full the next one is
      // activated, and if no row is left the remaining benefits are not shown.
      if (benefitsRowToInstantiate.InstantiatedObjects != null
        && benefitsRowToInstantiate.InstantiatedObjects.Count >= numBenefitsPerRow) {
        rowIndex++;
        if (rowIndex >= benefitsRows.Count) {
          return;
        }

        benefitsRowToInstantiate = benefitsRows[ rowIndex ];
        benefitsRowToInstantiate.gameObject.SetActive(true);
      }

      var benefitGraphic = benefitsRowToInstantiate.InstantiateOneOfMany<VipBenefitGraphic>();
      benefitGraphic.Initialize(benefit.IconReference, benefit.DescriptionLong);
    }
  }

  private void DestroyAllBenefitGraphics()
  {
    foreach (var benefitsRow in benefitsRows) {
      benefitsRow.DestroyAllObjects();
      benefitsRow.gameObject.SetActive(false);
    }
  }

  private void ReportModalShown(string productNameForLogging, ShowReason showReason, Type type)
  {
    // Banner-tap reasons skip VIPHelper and are only logged below.
    switch (showReason) {

      case ShowReason.UpsellPrompt:
        VIPHelper.OnUpsellPromptShown();
        break;

      case ShowReason.RenewPrompt:
        VIPHelper.OnRenewPromptShown();
        break;
    }

    VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.VipModalAppear(productNameForLogging, EnumExtensions.LoggingReference(showReason), EnumExtensions.LoggingReference(type));
  }
}

public class VipUpsellModalData
{
  public VipUpsellModalData(VipUpsellModal.Type type, VipUpsellModal.ShowReason showReason, string costText, VIPPurchaseData vipPurchaseData, UnityEngine.Events.UnityAction onPurchaseSuccess = null, UnityEngine.Events.UnityAction onPurchaseFailure = null,
                            UnityEngine.Events.UnityAction onCancel = null)
  {
    Type = type;
    ShowReason = showReason;
    CostText = costText;
    VipPurchaseData = vipPurchaseData;
    OnPurchaseSuccess = onPurchaseSuccess;
    OnPurchaseFailure = onPurchaseFailure;
    OnCancel = onCancel;
  }

  public VipUpsellModal.Type Type { get; private set; }

  public VipUpsellModal.ShowReason ShowReason { get; private set; }

  public string CostText { get; private set; }

  public VIPPurchaseData VipPurchaseData { get; private set; }

  public UnityEngine.Events.UnityAction OnPurchaseSuccess { get; private set; }

  public UnityEngine.Events.UnityAction OnPurchaseFailure { get; private set; }

  public UnityEngine.Events.UnityAction OnCancel { get; private set; }

  /// <summary>
  /// Replaces all three callbacks together; a null argument clears that callback.
  /// </summary>
  public void SetCallbacks(UnityEngine.Events.UnityAction onPurchaseSuccess, UnityEngine.Events.UnityAction onPurchaseFailure, UnityEngine.Events.UnityAction onCancel)
  {
    OnPurchaseSuccess = onPurchaseSuccess;
    OnPurchaseFailure = onPurchaseFailure;
    OnCancel = onCancel;
  }
}
