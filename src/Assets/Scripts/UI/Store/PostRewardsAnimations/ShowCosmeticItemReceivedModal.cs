/*
 * Post-rewards step that shows the cosmetic item received modal. Its data comes from a delegate
 * that is called at each eligibility check and again when showing, and the step is eligible
 * whenever that data has item references.
 */
using System;

using Model;

using UnityEngine;
using UnityEngine.Events;

using View;

namespace PostRewardsAnimation
{
  public class ShowCosmeticItemReceivedModal : IPostRewardsAnimation
  {
    private Func<CosmeticItemReceivedModal.Data> getCosmeticItemReceivedModalData;
    private UnityAction<CosmeticItemReceivedModal.Data, UnityAction> showCosmeticItemReceivedModal;

    public ShowCosmeticItemReceivedModal(Func<CosmeticItemReceivedModal.Data> getCosmeticItemReceivedModalData, UnityAction<CosmeticItemReceivedModal.Data, UnityAction> showCosmeticItemReceivedModal)
    {
      this.getCosmeticItemReceivedModalData = getCosmeticItemReceivedModalData;
      this.showCosmeticItemReceivedModal = showCosmeticItemReceivedModal;
    }

    public bool EligibleToShow()
    {
      return getCosmeticItemReceivedModalData().ItemReferences != null;
    }

    public void Show(UnityAction onComplete)
    {
      showCosmeticItemReceivedModal(getCosmeticItemReceivedModalData(), onComplete);
      // The pending pop-up list is cleared right after the show call, without waiting for
      // onComplete.
      EquippedItems.ItemsToShowPopUpFor.Clear();
    }
  }
}
