using System;
using System.Collections.Generic;
using Model;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using VelrilixServices.LitJson;

namespace Utilities
{
	/*
	 * The game's side of in-app purchases. Load registers every real-money Purchase of the reference data with the
	 * store (one product per store reference, priced in US cents as the Purchase says); BeginPurchase asks the store
	 * to sell the product of a Purchase, and the store's answer is handed to the callbacks registered for it:
	 * cancelled, deferred, disabled or failed, or, only when the store answers paid with a receipt for that very
	 * transaction, success. Nothing is granted here: the success callbacks grant.
	 */
	public class IAPManager : IStoreListener
	{
		private class PendingPurchase
		{
			public Purchase Purchase;
			public Product Product;
			public string TransactionId;
			public string LoggingLocation;
			public int SegmentId;
		}

		private static IAPManager instance;

		public static IAPManager Instance
		{
			get { return instance ?? (instance = new IAPManager()); }
		}

		// Called once when the store has loaded (or at once when it already has); failure when it could not.
		public event UnityAction SingleTriggerOnLoadSuccess;
		public event UnityAction SingleTriggerOnLoadFailure;
		// (transaction id, event name, extra data) at each step of a purchase's life.
		public event Action<string, string, string> OnVerboseLog;

		private readonly Dictionary<IAPCallbackType, Dictionary<string, Action<PurchaseDetails>>> callbacks =
			new Dictionary<IAPCallbackType, Dictionary<string, Action<PurchaseDetails>>>();
		private IStoreController controller;
		private bool loading;
		private PendingPurchase pending;

		// The purchase started here that the store has not answered yet, and the store's receipts for products no purchase here
		// started (left unfinished with the store); the console prints them.
		public string ActivePurchase
		{
			get { return pending == null ? null : pending.Purchase.Reference + " (" + pending.TransactionId + ")"; }
		}

		public readonly List<string> UnmatchedReceipts = new List<string>();

		public void RegisterCallback(IAPCallbackType type, string identifier, Action<PurchaseDetails> callback)
		{
			if (!callbacks.ContainsKey(type))
			{
				callbacks[type] = new Dictionary<string, Action<PurchaseDetails>>();
			}
			callbacks[type][identifier] = callback;
		}

		public void UnregisterCallback(IAPCallbackType type, string identifier)
		{
			if (callbacks.ContainsKey(type))
			{
				callbacks[type].Remove(identifier);
			}
		}

		public void Load()
		{
			if (controller != null)
			{
				FireLoadTriggers(true);
				return;
			}
			if (loading)
			{
				return;
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			var purchases = PurchaseStore.All(purchase => purchase.InAppPurchase);
			foreach (Purchase purchase in purchases)
			{
				builder.AddProduct(purchase.StoreReference, ProductType.Consumable, purchase.InputQuantity / 100m, "USD");
			}

			loading = true;
			VerboseLog(null, "initialize", purchases.Count + " purchases");
			UnityPurchasing.Initialize(this, builder);
		}

		public void BeginPurchase(Purchase purchase, string loggingLocation)
		{
			Product product = controller == null ? null : controller.products.WithID(purchase.StoreReference);
			if (product == null || pending != null)
			{
				VerboseLog(null, "purchase_start_failure", purchase.Reference);
				Fire(IAPCallbackType.OnPurchaseStartFailure, null);
				return;
			}

			IAPSegment segment = IAPSegmentHelper.GetSegmentForShop(PlayerStats.GetUserInstance());
			IAPSegmentPurchase segmentPurchase = segment == null || segment.SegmentPurchases == null ? null : Array.Find(segment.SegmentPurchases, entry => entry.PurchaseReference == purchase.Reference);

			pending = new PendingPurchase
			{
				Purchase = purchase,
				Product = product,
				TransactionId = Guid.NewGuid().ToString("N"),
				LoggingLocation = loggingLocation,
				SegmentId = segmentPurchase == null ? 0 : segmentPurchase.SegmentId
			};

			VerboseLog(pending.TransactionId, "purchase_start", purchase.Reference);
			Fire(IAPCallbackType.OnBeforePurchase, Details(pending, false));
			controller.InitiatePurchase(product);
		}

		// The store's price of the product of a Purchase, in the player's currency; null until the store has loaded.
		public string LocalizedPriceString(Purchase purchase)
		{
			Product product = controller == null ? null : controller.products.WithID(purchase.StoreReference);
			return product == null ? null : product.metadata.localizedPriceString;
		}

		void IStoreListener.OnInitialized(IStoreController storeController, IExtensionProvider extensions)
		{
			controller = storeController;
			loading = false;
			VerboseLog(null, "initialize_success", controller.products.all.Length + " products");
			FireLoadTriggers(true);
		}

		void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
		{
			loading = false;
			VerboseLog(null, "initialize_failure", error.ToString());
			FireLoadTriggers(false);
		}

		PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs purchaseEvent)
		{
			Product product = purchaseEvent.purchasedProduct;
			if (pending == null || pending.Product != product)
			{
				// Not the purchase the player started here: it stays unfinished with the store, nothing is granted.
				VerboseLog(product.transactionID, "purchase_unexpected", product.definition.id);
				UnmatchedReceipts.Add(product.definition.id + " (" + product.transactionID + ")");
				return PurchaseProcessingResult.Pending;
			}

			PendingPurchase finished = pending;
			pending = null;
			bool valid = ReceiptIsFor(product);
			VerboseLog(finished.TransactionId, valid ? "purchase_success" : "purchase_validation_failure", product.transactionID);
			Fire(valid ? IAPCallbackType.OnPurchaseSuccess : IAPCallbackType.OnPurchaseValidationFailure, Details(finished, valid));
			return PurchaseProcessingResult.Complete;
		}

		void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			if (pending == null)
			{
				return;
			}

			PendingPurchase finished = pending;
			pending = null;
			VerboseLog(finished.TransactionId, "purchase_failure", failureReason.ToString());

			switch (failureReason)
			{
				case PurchaseFailureReason.UserCancelled:
					Fire(IAPCallbackType.OnPurchaseCancelled, Details(finished, false));
					break;
				case PurchaseFailureReason.ExistingPurchasePending:
					Fire(IAPCallbackType.OnPurchaseDeferred, Details(finished, false));
					break;
				case PurchaseFailureReason.PurchasingUnavailable:
					Fire(IAPCallbackType.OnPurchasesDisabled, Details(finished, false));
					break;
				case PurchaseFailureReason.SignatureInvalid:
					Fire(IAPCallbackType.OnPurchaseValidationFailure, Details(finished, false));
					break;
				default:
					Fire(IAPCallbackType.OnPurchaseFailure, Details(finished, false));
					break;
			}
		}

		// A paid answer counts only with a receipt that names the transaction the store reported.
		private static bool ReceiptIsFor(Product product)
		{
			if (string.IsNullOrEmpty(product.transactionID) || string.IsNullOrEmpty(product.receipt))
			{
				return false;
			}
			try
			{
				var receipt = JsonMapper.ToObject<Dictionary<string, object>>(product.receipt);
				object transactionId;
				return receipt != null && receipt.TryGetValue("TransactionID", out transactionId) && (transactionId as string) == product.transactionID;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		private static PurchaseDetails Details(PendingPurchase purchase, bool validOnClient)
		{
			return new PurchaseDetails(purchase.Product, purchase.Purchase, purchase.TransactionId, purchase.Purchase.Reference,
				purchase.LoggingLocation, purchase.SegmentId, validOnClient);
		}

		private void Fire(IAPCallbackType type, PurchaseDetails details)
		{
			Dictionary<string, Action<PurchaseDetails>> registered;
			if (!callbacks.TryGetValue(type, out registered))
			{
				return;
			}
			foreach (Action<PurchaseDetails> callback in new List<Action<PurchaseDetails>>(registered.Values))
			{
				callback(details);
			}
		}

		private void FireLoadTriggers(bool success)
		{
			UnityAction trigger = success ? SingleTriggerOnLoadSuccess : SingleTriggerOnLoadFailure;
			SingleTriggerOnLoadSuccess = null;
			SingleTriggerOnLoadFailure = null;
			if (trigger != null)
			{
				trigger();
			}
		}

		private void VerboseLog(string transactionId, string eventName, string extraData)
		{
			if (OnVerboseLog != null)
			{
				OnVerboseLog(transactionId, eventName, extraData);
			}
		}
	}
}
