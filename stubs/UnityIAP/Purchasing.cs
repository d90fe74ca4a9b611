// Stand-in for Unity IAP (UnityEngine.Purchasing): the types the game's store listener uses; the store itself is StoreStandIn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RegisterPurchaseDeferredListener(Action<Product> callback); }
	public interface IStoreConfiguration { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
	public interface IPurchasingModule { }

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; localizedPrice = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);
		/// <summary>
		/// Every product here is available to purchase, whereas in Unity IAP this flag comes from
		/// the store's answer for that product.
		/// </summary>
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
		public Product[] all => products;
		public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
		public Product WithStoreSpecificID(string id) => products.FirstOrDefault(p => p.definition.storeSpecificId == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance;
		public static StandardPurchasingModule Instance() => instance ??= new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		internal readonly StoreStandIn.Store store = new StoreStandIn.Store();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, id, type));
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			if (store is T configuration)
				return configuration;
			throw new ArgumentException("No store configuration of type " + typeof(T).Name);
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Initialises on a later frame, as the store answers asynchronously, with the products the builder holds.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreStandIn.Store store = builder.store;
			store.Open(listener, builder.products);
			StandIns.Later.Run(() =>
			{
				if (store.products.all.Length == 0)
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else
					listener.OnInitialized(store, store);
			});
		}
	}
}
