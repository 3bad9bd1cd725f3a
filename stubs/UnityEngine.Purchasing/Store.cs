// Stand-in for Unity IAP's store (UnityEngine.Purchasing, not available here). No purchase is ever paid: each one the
// game starts comes back on a later frame through IStoreListener.OnPurchaseFailed with UserCancelled, as when the
// player cancels in a real store. Only a test can make the store sell, one purchase at a time, by calling
// StoreStandIn.PayNextPurchaseForTest(): the next purchase then comes back through ProcessPurchase with a
// transaction id and a receipt.
using System;
using Velrilix.Core;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public interface IPurchasingModule { }

	public interface IExtensionProvider { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new ProductCollection(builder.products);
			LaterFrame.Run(() =>
			{
				if (products.all.Length == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					listener.OnInitialized(new StoreStandIn(listener, products), new Extensions());
				}
			});
		}

		private class Extensions : IExtensionProvider { }
	}

	public class StoreStandIn : IStoreController
	{
		private static bool payNext;
		private static bool registered;

		// For tests only: the next purchase is paid instead of cancelled (until then, or until Engine.Reset).
		public static void PayNextPurchaseForTest()
		{
			if (!registered)
			{
				registered = true;
				Engine.AddUpdater(null, () => payNext = false);
			}
			payNext = true;
		}

		private readonly IStoreListener listener;
		private readonly ProductCollection collection;

		internal StoreStandIn(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			collection = products;
		}

		public ProductCollection products
		{
			get { return collection; }
		}

		public void InitiatePurchase(Product product)
		{
			LaterFrame.Run(() =>
			{
				if (product == null || Array.IndexOf(collection.all, product) < 0)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!payNext)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
					return;
				}
				payNext = false;
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}
	}
}
