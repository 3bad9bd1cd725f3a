/*
 * Remembers the latest gift box transaction and its source event in static state shared by all
 * callers, so later logging code can describe that transaction. The lookup methods prefer the
 * stored event's logging reference or class, otherwise read event_reference or event_class from
 * the transaction's Data, and return null if neither is available.
 */
using System;

public static class LoggingDataHelper {
    private static TransactionData lastGiftBoxTransaction;
    private static IEvent          lastGiftBoxTransactionSourceEvent;

    /// <summary>
    /// Both fields are overwritten together, so recording without an event drops any earlier event
    /// and the lookups fall back to the transaction's Data.
    /// </summary>
    public static void RecordGiftboxTransaction(TransactionData transactionData, IEvent sourceEvent = null) {
        lastGiftBoxTransaction            = transactionData;
        lastGiftBoxTransactionSourceEvent = sourceEvent;
    }

    public static TransactionData GetLastGiftBoxTransaction() {
        return lastGiftBoxTransaction;
    }

    public static string GetLastGiftBoxTransactionSourceEventReference() {
        if (lastGiftBoxTransactionSourceEvent != null) {
            return lastGiftBoxTransactionSourceEvent.GetLoggingReference();
        } else if (lastGiftBoxTransaction != null && lastGiftBoxTransaction.Data != null &&
                   lastGiftBoxTransaction.Data.Contains("event_reference")) {
            return lastGiftBoxTransaction.Data.GetString("event_reference");
        }
        return null;
    }

    public static string GetLastGiftBoxTransactionSourceEventClass() {
        if (lastGiftBoxTransactionSourceEvent != null) {
            return lastGiftBoxTransactionSourceEvent.GetLoggingClass();
        } else if (lastGiftBoxTransaction != null && lastGiftBoxTransaction.Data != null &&
                   lastGiftBoxTransaction.Data.Contains("event_class")) {
            return lastGiftBoxTransaction.Data.GetString("event_class");
        }
        return null;
    }
}
