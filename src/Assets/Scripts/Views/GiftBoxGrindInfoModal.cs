/*
 * Shows a gift box grind banner in a modal that dismisses on close, on back, or when gift box
 * rewards are collected.
 */
using Model;
using Utilities;

public class GiftBoxGrindInfoModal: GenericModal {
  [UnityEngine.SerializeField] PrefabInstantiator giftBoxGrindBannerInstantiator;

  public void Initialize() {
    SetCloseAndBackButtonAction(Dismiss);

    var giftBoxGrindBanner = giftBoxGrindBannerInstantiator.Instantiate<View.GiftBoxGrindBanner>();
    giftBoxGrindBanner.Initialize(false, true);
    Listen<GrantedRewards>(EventKeys.GiftBoxCollectRewards, _ => {
      Dismiss();
    });
  }
}
