/*
 * Confirms buying a gift box through a store purchase. Initialize fills the name, card count,
 * scaled coin range and price. The buy button raises a store purchase event, and a
 * StorePurchaseSuccess event then dismisses the modal and passes the granted rewards to
 * onComplete. Closing asks for confirmation first and calls onCancel only on yes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;

public class BoxPurchaseModal : GenericModal {
    public struct Data {
        public GiftBox giftBox;
        public Purchase purchase;
        public int stageIndex;
        public UnityAction<GrantedRewards> onComplete;
        public UnityAction onCancel;
        public Data(Purchase purchase, GiftBox giftBox, int stageIndex, UnityAction<GrantedRewards> onComplete, UnityAction onCancel) {
            this.purchase = purchase;
            this.giftBox = giftBox;
            this.stageIndex = stageIndex;
            this.onComplete = onComplete;
            this.onCancel = onCancel;
        }
    }

    [SerializeField] private JButton buyButton;
    [SerializeField] private Text boxNameText;
    [SerializeField] private Text currencyAmountText;
    [SerializeField] private Text cardAmountText;
    [SerializeField] private PurchasePrice costText;

    private Data data;

    public void Initialize(Data data) {
        this.data = data;

        SetCloseAndBackButtonAction(CancelPurchase);
        buyButton.SetAction(PurchaseBox);
        cardAmountText.text = TextFormatter.Count(this.data.giftBox.ItemCount);
        Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, OnStorePurchaseSuccess);
        int minAmount = GiftBoxHelper.ScaleSoftCurrency(this.data.giftBox.MinSoftCurrency, this.data.stageIndex, this.data.giftBox.CoinScaleMod);
        int maxAmount = GiftBoxHelper.ScaleSoftCurrency(this.data.giftBox.MaxSoftCurrency, this.data.stageIndex, this.data.giftBox.CoinScaleMod);
        currencyAmountText.text = TextFormatter.Range(TextFormatter.Cash(minAmount), TextFormatter.Cash(maxAmount));
        boxNameText.text = this.data.giftBox.Name;
        costText.Initialize(this.data.purchase);
    }

    /// <summary>
    /// Acts only while this modal is active and enabled; the rewards reach onComplete through the
    /// Dismiss callback.
    /// </summary>
    private void OnStorePurchaseSuccess(GrantedRewards grantedRewards) {
        if (isActiveAndEnabled) {
            Dismiss(delegate () { data.onComplete(grantedRewards); });
        }
    }

    private void PurchaseBox() {
        // The purchase is always logged under "box_streak".
        EventManager.Trigger(EventKeys.StorePurchase, new StorePurchaseData(data.purchase, "box_streak"));
    }

    /// <summary>
    /// Yes dismisses with onCancel; the empty second delegate means declining only closes the
    /// confirmation and leaves this modal open.
    /// </summary>
    private void CancelPurchase() {
        ConfirmationModal.Data cancelData = new ConfirmationModal.Data(
            TranslationStore.Get("box_purchase_confirmation.title"),
            TranslationStore.Get("box_purchase_confirmation.info"),
            delegate {
                Dismiss(data.onCancel);
            },
            delegate {
            },
            TranslationStore.Get("yes"),
            data.giftBox.Reference
        );
        EventManager.Trigger(EventKeys.ShowConfirmationModal, cancelData);
    }
}
