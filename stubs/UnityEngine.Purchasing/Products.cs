// Stand-in for Unity IAP's products (UnityEngine.Purchasing, not available here): what the store sells, with the id
// and price the game registered for each (the stand-in store's own id for a product is that same id).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public class ProductDefinition
	{
		public readonly string id;
		public readonly string storeSpecificId;

		internal ProductDefinition(string id)
		{
			this.id = id;
			storeSpecificId = id;
		}
	}

	public class ProductMetadata
	{
		public readonly string localizedPriceString;
		public readonly string isoCurrencyCode;
		public readonly decimal localizedPrice;

		internal ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata;

		// Set when the store has sold the product (only a test's PayNextPurchaseForTest makes it sell).
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		public readonly Product[] all;

		internal ProductCollection(List<Product> products)
		{
			all = products.ToArray();
		}

		public Product WithID(string id)
		{
			return Array.Find(all, product => product.definition.id == id);
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		private ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		// The stand-in store has no price list of its own (a real store keeps it in its console): the game gives the
		// price with the product.
		public ConfigurationBuilder AddProduct(string id, ProductType type, decimal price, string isoCurrencyCode)
		{
			string priceString = isoCurrencyCode == "USD"
				? "$" + price.ToString("0.00", CultureInfo.InvariantCulture)
				: price.ToString("0.00", CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
			products.RemoveAll(product => product.definition.id == id);
			products.Add(new Product(new ProductDefinition(id), new ProductMetadata(priceString, isoCurrencyCode, price)));
			return this;
		}
	}
}
