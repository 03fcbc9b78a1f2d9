// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that reports the products it was given, as
// Unity's editor fake store does ("$0.01", no receipts), and declines every purchase (unpaid) unless a
// test's own call to StandInStore.ApproveNextPurchase() approves the next one.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum Result { True, False }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is ignored here, whereas Unity IAP keeps it in the product's
			// definition.
			products.Add(new Product(new ProductDefinition(id)));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, new ProductCollection(builder.products));
			// OnInitialized is called inside this call, whereas Unity IAP reports initialization
			// later, once the store answers.
			listener.OnInitialized(store, store);
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider
	{
		static bool approveNext;
		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		/// <summary>For tests only: the next purchase is paid.</summary>
		public static void ApproveNextPurchase() => approveNext = true;

		public ProductCollection products { get; }

		/// <summary>
		/// Here the listener is called before this method returns, whereas in Unity IAP the outcome
		/// arrives later.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			bool paid = approveNext;
			approveNext = false;
			if (paid) listener.ProcessPurchase(new PurchaseEventArgs(product));
			else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		// No platform store runs here, so there are no store extensions.
		public T GetExtension<T>() => default;
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		internal ProductCollection(List<Product> all) { this.all = all; }
		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public class ProductDefinition
	{
		/// <summary>
		/// The store-specific id always equals the id here.
		/// </summary>
		public ProductDefinition(string id) { this.id = storeSpecificId = id; }
		public string id { get; }
		public string storeSpecificId { get; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString => "$0.01";
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase => true;
		public string receipt => null;
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public class SubscriptionManager
	{
		public SubscriptionManager(Product product, string intro_json) { }
		public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo();
	}

	public class SubscriptionInfo
	{
		// Nothing is ever paid for here.
		public Result isSubscribed() => Result.False;
	}
}
