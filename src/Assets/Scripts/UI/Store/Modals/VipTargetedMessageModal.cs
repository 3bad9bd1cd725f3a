/*
 * Shows a VIP purchase modal built around one targeted benefit. The title and description come
 * from that benefit's targeted messaging data, the duration line from the product length in days,
 * and the buy label from the purchase price; the tier's other benefits form a bulleted list, shown
 * with the benefit icon and an optional retroactive bonus badge. OnInitialized stores the Data
 * first because every setup helper and the buy button's click handler read it from the field. The
 * appearance and click logs both use the "triggered" reason, and the result overrides forward to
 * the caller's callbacks.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using Model;

using Utilities;

using PromotionStock = System.Collections.Generic.Dictionary<string, string>;

public class VipTargetedMessageModal : VipPurchaseModal<VipTargetedMessageModal.Data>
{
  /// <summary>
  /// Immutable setup for one showing; passing null for OptionalRetroactiveBonusAmount hides the
  /// bonus badge.
  /// </summary>
  public struct Data
  {
    public readonly VIPBenefit TargetedBenefit;
    public readonly VIPPurchaseData VipPurchaseData;
    public readonly ItemAmountWithData OptionalRetroactiveBonusAmount;
    public readonly UnityEngine.Events.UnityAction OnShown;
    public readonly UnityEngine.Events.UnityAction OnPurchaseSuccess;
    public readonly UnityEngine.Events.UnityAction OnPurchaseFailure;
    public readonly UnityEngine.Events.UnityAction OnCancel;

    public Data(VIPBenefit targetedBenefit,
                VIPPurchaseData vipPurchaseData,
                ItemAmountWithData optionalRetroactiveBonusAmount,
                UnityEngine.Events.UnityAction onShown,
                UnityEngine.Events.UnityAction onPurchaseSuccess,
                UnityEngine.Events.UnityAction onPurchaseFailure,
                UnityEngine.Events.UnityAction onCancel)
    {
      TargetedBenefit = targetedBenefit;
      VipPurchaseData = vipPurchaseData;
      OptionalRetroactiveBonusAmount = optionalRetroactiveBonusAmount;
      OnShown = onShown;
      OnPurchaseSuccess = onPurchaseSuccess;
      OnPurchaseFailure = onPurchaseFailure;
      OnCancel = onCancel;
    }
  }

  [SerializeField] private PrefabInstantiator benefitIconInstantiator = null;
  [SerializeField] private JButton buyButton = null;
  [SerializeField] private Text titleText = null;
  [SerializeField] private Text descriptionText = null;
  [SerializeField] private Text otherBenefitsText = null;
  [SerializeField] private Text durationText = null;
  [SerializeField] private LabelBadge retroactiveBonusBadge = null;
  /// <summary>
  /// Font size applied to the cash amount and item name inside the bonus badge text.
  /// </summary>
  [SerializeField] private int retroactiveBonusBadgeEmphasisFontSize;

  private Data data;

  protected override void OnInitialized(Data data)
  {
    this.data = data;

    // Closing or backing out dismisses the modal with OnCancel.
    SetCloseAndBackButtonAction(() => Dismiss(data.OnCancel));
    SetUpTitleAndDescription();
    SetUpDurationText();
    SetUpBuyButton();
    SetUpOtherBenefitsText();
    SetUpBenefitIcon();
    SetUpRetroactiveBonusBadge();

    VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.VipModalAppear(this.data.VipPurchaseData.ProductNameForLogging, "triggered", EnumExtensions.LoggingReference(this.data.TargetedBenefit.Type));
  }

  protected override void OnPurchaseSuccess()
  {
    data.OnPurchaseSuccess.SafeInvoke();
  }

  protected override void OnPurchaseFailure()
  {
    data.OnPurchaseFailure.SafeInvoke();
  }

  protected override void OnShowComplete()
  {
    data.OnShown.SafeInvoke();
  }

  private void SetUpTitleAndDescription()
  {
    VIPTargetedMessagingData messagingData = data.TargetedBenefit.TargetedMessagingData;
    titleText.text = messagingData.Title;
    descriptionText.text = messagingData.GetDescription(data.TargetedBenefit);
  }

  private void SetUpDurationText()
  {
    int days = data.VipPurchaseData.VipProduct.Duration.Days;
    durationText.text = TranslationStore.Format("vip.upsell_modal.time_amount.default", days);
  }

  private void SetUpOtherBenefitsText()
  {
    // Keeps every tier benefit whose Reference differs from the targeted one, so all entries
    // sharing that reference are left out.
    var otherBenefits = data.VipPurchaseData.VipProduct.VIPTier.Benefits.Filter(benefit => benefit.Reference != data.TargetedBenefit.Reference);

    var benefitListText = new StringBuilder();
    for (var i = 0; i < otherBenefits.Count; i++) {
      // A newline goes only between entries: for benefits A, B and C with B targeted, the text is
      // A's bulleted line, a newline, then C's line, with no trailing newline.
      benefitListText.Append(TextFormatter.LeadingBullet(otherBenefits[ i ].DescriptionLong) + (i < otherBenefits.Count - 1 ? "\n" : string.Empty));
    }

    otherBenefitsText.text = benefitListText.ToString();
  }

  private void SetUpBenefitIcon()
  {
    // The instantiator is cleared before the icon for this benefit is created.
    benefitIconInstantiator.DestroyObject();
    benefitIconInstantiator.InstantiateByDictionary<GameObject>(data.TargetedBenefit.IconReference);
  }

  private void SetUpBuyButton()
  {
    // Without a Purchase the button label stays empty.
    var buyText = string.Empty;
    if (data.VipPurchaseData.Purchase != null) {
      buyText = data.VipPurchaseData.Purchase.PriceString();
    }
    buyButton.Label.text = buyText;
    buyButton.SetAction(() =>
                        {
                          var vipBenefitLoggingReference = EnumExtensions.LoggingReference(data.TargetedBenefit.Type);
                          VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.VipModalClick(data.VipPurchaseData.ProductNameForLogging, "triggered", vipBenefitLoggingReference);
                          // The purchase source passed on is "vip_" followed by the same benefit
                          // logging reference that was just logged.
                          BuyButtonClick(data.VipPurchaseData, "vip_" + vipBenefitLoggingReference);
                        });
  }

  private void SetUpRetroactiveBonusBadge()
  {
    // With no bonus amount the badge is hidden and no text is built.
    if (data.OptionalRetroactiveBonusAmount == null) {
      retroactiveBonusBadge.SetActive(false);
      return;
    }

    var amountWithData = data.OptionalRetroactiveBonusAmount;
    retroactiveBonusBadge.SetActive(true);

    // The cash-formatted amount and item name are sized and bolded, then wrapped in newlines so
    // the translated blurb shows them on a line of their own.
    var bonusText = TextFormatter.Bold(TextFormatter.Size(TextFormatter.Cash(amountWithData.Amount) + " " + amountWithData.Item.Name, retroactiveBonusBadgeEmphasisFontSize));
    retroactiveBonusBadge.UpdateText(TranslationStore.Format(data.TargetedBenefit.TargetedMessagingData.RetroactiveBonusBlurbReference, "\n" + bonusText + "\n"));
  }
}
