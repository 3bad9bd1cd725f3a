using System;

using Model;

using UnityEngine;
using UnityEngine.Events;

using View;

namespace PostRewardsAnimation
{
  public class ShowCosmeticItemReceivedModal : IPostRewardsAnimation
  {
    private Func<CosmeticItemReceivedModal.Data> getCosmeticItemRecievedModalData;
    private UnityAction<CosmeticItemReceivedModal.Data, UnityAction> showCosmeticItemReceivedModal;

    public ShowCosmeticItemReceivedModal(Func<CosmeticItemReceivedModal.Data> getCosmeticItemRecievedModalData, UnityAction<CosmeticItemReceivedModal.Data, UnityAction> showCosmeticItemReceivedModal)
    {
      this.getCosmeticItemRecievedModalData = getCosmeticItemRecievedModalData;
      this.showCosmeticItemReceivedModal = showCosmeticItemReceivedModal;
    }

    public bool EligibleToShow()
    {
      return getCosmeticItemRecievedModalData().ItemReferences != null;
    }

    public void Show(UnityAction onComplete)
    {
      showCosmeticItemReceivedModal(getCosmeticItemRecievedModalData(), onComplete);
      EquippedItems.ItemsToShowPopUpFor.Clear();
    }
  }
}
