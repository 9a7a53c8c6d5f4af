// Stand-in for Unity IAP (UnityEngine.Purchasing) as far as src calls it. There is no app store here: the store lists the
// products that it is given, with no price from a store console, and answers every purchase unpaid (OnPurchaseFailed). Only
// a test's own call (UnityPurchasing.ApprovePayment, this stand-in's own member) lets the next purchase of a product be
// paid; it is then completed with a plain receipt that nothing has signed. The receipt keys of the generated
// GooglePlayTangle/AppleTangle classes are not here, so the validator refuses every receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
		public string localizedTitle { get; internal set; } = "";
		public string localizedDescription { get; internal set; } = "";
		public string isoCurrencyCode { get; internal set; } = "";
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; } = new ProductDefinition();
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; internal set; } = true;
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; } = new Product[0];
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product _product) { purchasedProduct = _product; }
	}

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

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public interface IStoreConfiguration { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> stores = new Dictionary<string, string>();

		public void Add(string id, params string[] storeNames)
		{
			foreach (string store in storeNames) stores[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return stores.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AmazonApps { public const string Name = "AmazonApps"; }
	public static class SamsungApps { public const string Name = "SamsungApps"; }

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal readonly List<Product> products = new List<Product>();
		internal string publicKey;

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }

		public void SetPublicKey(string key) { publicKey = key; }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			if (products.Find(p => p.definition.id == id) == null)
			{
				var product = new Product();
				product.definition.id = id;
				product.definition.type = type;
				products.Add(product);
			}
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static readonly Dictionary<string, int> approved = new Dictionary<string, int>();

		/// <summary>The store answers the listener with the products that the builder lists.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.products.ToArray());
			listener.OnInitialized(store, store);
		}

		/// <summary>This stand-in's own member, for tests only: the next purchase of the product is paid.</summary>
		public static void ApprovePayment(string productId)
		{
			approved.TryGetValue(productId, out int count);
			approved[productId] = count + 1;
		}

		internal static bool TakeApproval(string productId)
		{
			if (!approved.TryGetValue(productId, out int count) || count == 0) return false;
			approved[productId] = count - 1;
			return true;
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			Action<Product> deferred;

			public ProductCollection products { get; } = new ProductCollection();

			public Store(IStoreListener _listener, Product[] _products)
			{
				listener = _listener;
				products.all = _products;
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			public void RegisterPurchaseDeferredListener(Action<Product> callback) { deferred = callback; }

			/// <summary>Unpaid unless a test approved this product's payment; a paid one is handed on with a new receipt.</summary>
			public void InitiatePurchase(Product product)
			{
				if (!TakeApproval(product.definition.id))
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public int purchaseState { get; internal set; }
		public string purchaseToken { get; internal set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public string originalTransactionIdentifier { get; internal set; }
		public DateTime cancellationDate { get; internal set; }
		public int quantity { get; internal set; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	/// <summary>Unity IAP generates this class with the store's key in the project; no key is here.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	/// <summary>Unity IAP generates this class with Apple's root certificate in the project; none is here.</summary>
	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class CrossPlatformValidator
	{
		readonly byte[] googleKey, appleRoot;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			googleKey = googlePublicKey;
			appleRoot = appleRootCert;
		}

		/// <summary>With no key to check a signature against, no receipt is verified.</summary>
		public IPurchaseReceipt[] Validate(string receipt)
		{
			throw new IAPSecurityException(googleKey.Length == 0 && appleRoot.Length == 0 ? "no key to verify the receipt" : "the receipt is not signed");
		}
	}
}
