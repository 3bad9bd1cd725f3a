/*
 * Bundles a purchase with logging context and builds TransactionData records from it. A non-null
 * mini-store context switches both builders to mini-store names or locations and copies its match
 * and stage fields into the event data; without it a plain store record is built.
 */
using Model;

public struct StorePurchaseData
{
    public readonly Purchase Purchase;
    public readonly string LoggingLocation;
    public readonly MiniStoreData MiniStoreLoggingContext;
    public readonly string OutOfCurrencyMiniStoreOptionalMessage;

    public StorePurchaseData(Purchase purchase, string loggingLocation, MiniStoreData miniStoreLoggingContext = null, string outOfCurrencyMiniStoreOptionalMessage = null)
    {
        Purchase = purchase;
        LoggingLocation = loggingLocation;
        MiniStoreLoggingContext = miniStoreLoggingContext;
        OutOfCurrencyMiniStoreOptionalMessage = outOfCurrencyMiniStoreOptionalMessage;
    }
}

public static class StorePurchaseDataExtensions
{
    public static TransactionData GetConvertToTransactionData(this StorePurchaseData data)
    {
        TransactionData transactionData;

        if (data.MiniStoreLoggingContext != null)
        {
            // The event name embeds the first output's reference after user bonuses, e.g. an
            // output item gems gives mini_store_convert_to_gems.
            transactionData = new TransactionData("mini_store_convert_to_" + data.Purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].ItemReference, data.Purchase.Reference);

            transactionData.Data
                .SetMatchId(data.MiniStoreLoggingContext.LoggingMatchId)
                .SetStage(data.MiniStoreLoggingContext.LoggingCurrentStageRef)
                .SetLocation(data.MiniStoreLoggingContext.LoggingLocationShown)
                .SetItem(data.MiniStoreLoggingContext.LoggingTrigger)
                .SetRoundReference(data.MiniStoreLoggingContext.LoggingRound);
        }
        else
        {
            // Here the event name is the bare prefix and the output item, when one exists, is
            // recorded in the data instead.
            transactionData = new TransactionData("convert_to_", data.Purchase.Reference);

            // Guards against a purchase with no outputs, which would otherwise fail on Output[0].
            if (data.Purchase.Output.Length > 0)
            {
                transactionData.Data
                    .SetOutputItem(data.Purchase.Output[0].ItemReference);
            }
        }

        return transactionData;
    }

    public static TransactionData GetVipBonusRewardTransactionData(this StorePurchaseData data)
    {
        bool isMiniStore = data.MiniStoreLoggingContext != null;

        // The source is ProductName here, not Reference as in the convert record.
        TransactionData transactionData = new TransactionData("vip_bonus_reward", data.Purchase.ProductName);

        transactionData.Data.SetLocation(isMiniStore ? "mini_store" : "store");

        // Only the mini-store case adds match and stage; the store case records the location
        // alone.
        if (isMiniStore)
        {
            transactionData.Data.SetMatchId(data.MiniStoreLoggingContext.LoggingMatchId);
            transactionData.Data.SetStage(data.MiniStoreLoggingContext.LoggingCurrentStageRef);
        }

        return transactionData;
    }
}
