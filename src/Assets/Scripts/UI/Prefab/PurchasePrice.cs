/*
 * Shows a purchase's cost in a text field, refreshed on Initialize and whenever the object is
 * re-enabled: hard-currency prices appear as a formatted quantity, anything else through the
 * purchase's price string.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class PurchasePrice : MonoBehaviour
{
    [SerializeField] private Text costText;

    private Purchase purchase;

    public void Initialize(Purchase purchase)
    {
        this.purchase = purchase;
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (purchase == null)
        {
            return;
        }
        var isHardCurrency = purchase.InputItem == "hard_currency";
        costText.text = isHardCurrency
            ? purchase.InputQuantity.Cash()
            : purchase.PriceString();
    }
}
