/*
 * Pairs a VIP product with the store purchase it came from, if there is one, for display and
 * logging. ForPaidProduct takes the VIP product from the purchase's first output. ForFreeProduct
 * leaves Purchase null, and ProductNameForLogging then returns free_trial only when the product is
 * a free trial.
 */
using Model;

/// <summary>
/// This class is responsible for recording a VIP purchase on the client-side
/// </summary>
public class VIPPurchaseData
{
    public VIPPurchaseData()
    {
    }

    public VIPProduct VipProduct { get; private set; }
    public Purchase Purchase { get; private set; }

    public string ProductNameForLogging
    {
        get
        {
            if (VipProduct.IsFreeTrial)
            {
                return "free_trial";
            }

            return Purchase.StoreReference;
        }
    }

    public static VIPPurchaseData ForPaidProduct(Purchase purchase)
    {
        // Only the first output item is read; any other outputs are ignored.
        var vipProduct = purchase.Output[0].VipProductIfApplicable;

        return new VIPPurchaseData
        {
            VipProduct = vipProduct,
            Purchase = purchase
        };
    }

    public static VIPPurchaseData ForFreeProduct(VIPProduct vipProduct)
    {
        return new VIPPurchaseData
        {
            VipProduct = vipProduct
        };
    }
}
