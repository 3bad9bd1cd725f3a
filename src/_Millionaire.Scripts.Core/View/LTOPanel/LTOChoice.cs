/*
 * Fills one purchase option of a multi-choice offer: the current price, an optional former price,
 * the bonus and savings stickers with opposite flags, and a buy button that hands this choice's
 * purchase reference to the caller's callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class LTOChoice : MonoBehaviour
{
    [SerializeField] private BonusSticker bonusSticker;
    [SerializeField] private BonusSticker savingSticker;
    [SerializeField] private PurchasePrice wasPrice;
    [SerializeField] private PurchasePrice purchasePrice;
    [SerializeField] private GameObject wasTextObject;
    [SerializeField] private JButton buyButton;

    public void Initialize(Model.OfferChoice choice, bool showBonus, UnityAction<string> onBuyAction)
    {
        Model.Purchase purchasedItem = PurchaseStore.Get(choice.PurchaseReference);

        // Without a former purchase the "was" label is hidden and wasPrice is left as it was.
        if (string.IsNullOrEmpty(choice.OldPurchaseReference))
        {
            wasTextObject.SetActive(false);
        }
        else
        {
            Model.Purchase purchaseFormerItem = PurchaseStore.Get(choice.OldPurchaseReference);
            wasPrice.Initialize(purchaseFormerItem);
        }

        purchasePrice.Initialize(purchasedItem);

        bonusSticker.Initialize(choice.Bonus, showBonus);
        savingSticker.Initialize(choice.Savings, !showBonus);

        buyButton.SetAction(() => onBuyAction(choice.PurchaseReference));
    }
}
