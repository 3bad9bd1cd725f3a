/*
 * Base for VIP purchase modals. Initialize subscribes to store purchase events and then passes the
 * data to the subclass. BuyButtonClick redeems free trials directly and starts the store purchase
 * flow for paid products, whose result comes back through those events. On success the modal is
 * dismissed and a confirmation is shown, which calls OnPurchaseSuccess when it closes.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Base class for VIP purchase modal views which use the new data type VIPPurchaseData.
/// Includes common button action handling and purchase status event handling for compatability with VIPHelper.
/// </summary>
public abstract class VipPurchaseModal<TData> : GenericModal
{
    #region Abstract Members

    protected abstract void OnInitialized(TData data);

    protected abstract void OnPurchaseSuccess();

    protected abstract void OnPurchaseFailure();

    #endregion

    #region Public Methods

    public void Initialize(TData data)
    {
        this.Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, OnStorePurchaseSuccess);
        Listen(EventKeys.StorePurchaseFailure, OnStorePurchaseFailure);

        OnInitialized(data);
    }

    protected void BuyButtonClick(VIPPurchaseData vipPurchaseData, string loggingLocation)
    {
        if (vipPurchaseData.VipProduct.IsFreeTrial)
        {
            VIPHelper.RedeemVipProduct(vipPurchaseData.VipProduct);

            Dismiss(() =>
            {
                ShowPurchaseSuccessModal(
                    TranslationStore.Get("vip.purchase_success_message.title"),
                    TranslationStore.Get("vip.purchase_success_message.description"),
                    () => { OnPurchaseSuccess(); });
            });
        }
        else
        {
            VIPHelper.BeginVipIapPurchaseFlow(vipPurchaseData.Purchase, loggingLocation);
        }
    }

    #endregion

    #region Private Methods

    private void OnStorePurchaseSuccess(GrantedRewards grantedRewards)
    {
        // Events are ignored while this modal is inactive, so only the modal on screen reacts.
        if (this.isActiveAndEnabled == false)
        {
            return;
        }

        // A success counts only when the granted rewards include vip_product.
        if (grantedRewards.AllItemsGranted.ContainsKey("vip_product") == false)
        {
            return;
        }

        Dismiss(() =>
        {
            ShowPurchaseSuccessModal(
                TranslationStore.Get("vip.purchase_success_message.title"),
                TranslationStore.Get("vip.purchase_success_message.description"),
                () => { OnPurchaseSuccess(); });
        });
    }

    private void OnStorePurchaseFailure()
    {
        if (this.isActiveAndEnabled == false)
        {
            return;
        }

        // OnPurchaseFailure is called only after the dismissal completes.
        Dismiss(() =>
        {
            OnPurchaseFailure();
        });
    }

    private void ShowPurchaseSuccessModal(string title, string description, UnityEngine.Events.UnityAction onClose)
    {
        // The same callback serves OK and cancel, so closing the confirmation either way calls
        // OnPurchaseSuccess.
        var data = new ConfirmationModal.Data(title, description, onClose, onClose, null);
        EventManager.Trigger(EventKeys.ShowConfirmationModal, data);
    }

    #endregion
}
