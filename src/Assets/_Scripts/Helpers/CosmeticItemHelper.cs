/// <summary>
/// Buys a cosmetic item for the current user. It takes the item's purchase cost in the item's
/// purchase type, then grants one of the item, and returns the granted rewards. Both steps share
/// one Transaction, and Commit is reached only if both return normally. Only the payment record
/// carries the slot and name details.
/// </summary>
public static class CosmeticItemHelper
{
    public static GrantedRewards MakePurchase(Model.EquippableItem item)
    {
        Model.User user = Millionaire.Instance.User;

        GrantedRewards grantedRewards = null;
        TransactionData paymentTransaction = new TransactionData("convert_to_customization", item.Reference, null);
        paymentTransaction.Data
            .SetLocation("customization_tab")
            .SetItem(item.SlotReference)
            .SetName(item.Reference);

        TransactionData grantTransaction = new TransactionData("convert_to_customization", item.Reference, null);
        grantTransaction.Data
            .SetLocation("customization_tab");

        using (Transaction transaction = new Transaction())
        {
            user.Consume(item.PurchaseType, paymentTransaction, item.PurchaseCost);
            grantedRewards = user.UnsafeGrant(item.Reference, grantTransaction, 1L);
            transaction.Commit();
        }

        return grantedRewards;
    }
}
