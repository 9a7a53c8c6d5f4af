/*
 * Connects the game's bundle catalog to Unity IAP. Start registers every BankBundles tag as a
 * consumable for the current platform's store, builds a receipt validator and begins
 * initialization. OnInitialized then copies store prices into the matching bundles and replays any
 * purchase requested before the store was ready. ProcessPurchase validates receipts on device
 * platforms before granting items and recording the spend. The controller is static, so all
 * instances share one store.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;

namespace Mimenia.SDK.IAP
{
	public class IAPUnityWrapper : IAPWrapper, IStoreListener
	{
		// Unity IAP objects
		private static IStoreController m_Controller;
		private IAppleExtensions m_AppleExtensions;

		private CrossPlatformValidator validator;
        /// <summary>
        /// Holds a bundle id requested before initialization finished; Buy clears it once the
        /// controller exists.
        /// </summary>
        string buyItem = string.Empty;

		public IAPUnityWrapper ()
		{
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_Controller = controller;
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Deferred purchases are only logged through OnDeferred, and no items are granted for
            // them here.
            m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
			foreach(Product product in controller.products.all)
			{
				VirtualGood bundle = BankBundles.getBySKU(product.definition.id);
                if (product.availableToPurchase && bundle != null)
				{
                    // A price of 0.1 or less, or an empty price string, counts as bad store data:
                    // the bundle keeps its existing price and currency, and the product details
                    // are logged.
                    if (product.metadata.localizedPrice > 0.1m && !string.IsNullOrEmpty(product.metadata.localizedPriceString)) {
					    bundle.price = product.metadata.localizedPriceString;
					    bundle.currency = product.metadata.isoCurrencyCode;
                    } else {
                        Debug.LogError("Strange price for " + string.Join(" - ", new string[]{product.receipt, product.metadata.localizedTitle, product.metadata.localizedDescription, product.metadata.isoCurrencyCode, product.metadata.localizedPrice.ToString(), product.metadata.localizedPriceString}));
                    }
				} else if (bundle != null) {
                    // A known bundle that the store reports as unavailable is marked as not
                    // purchasable.
                    bundle.canPurchase = false;
                } else {
					Debug.LogError("Unknown bundle [" + product.definition.id + "]");
                }
			}

            // If Buy ran before the store was ready, the remembered id is bought now.
            if (!string.IsNullOrEmpty(buyItem))
                Buy(buyItem);
		}

		public override void Buy(string pBundle)
		{
            // Without a controller, the request is parked in buyItem and initialization starts;
            // the purchase resumes from OnInitialized.
            if (m_Controller == null) {
                buyItem = pBundle;
                Start();
				return;
            }

			buyItem = string.Empty;
			foreach(Product product in m_Controller.products.all)
			{
				if(product.definition.id == pBundle)
				{
					m_Controller.InitiatePurchase(product);
					return;
				}
			}
			Debug.LogError("Unknown bundle " + pBundle);
		}

		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{
			// Receipts are validated only on Android, macOS and iOS players; on other platforms,
			// such as the editor, items are granted without a check.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
			{

				try
				{
					var result = validator.Validate(e.purchasedProduct.receipt);
					Debug.Log("Receipt is valid. Contents:");
					foreach (IPurchaseReceipt productReceipt in result) {
						Debug.Log(productReceipt.productID);
						Debug.Log(productReceipt.purchaseDate);
						Debug.Log(productReceipt.transactionID);

						GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
						if (null != google) {
							Debug.Log(google.purchaseState);
							Debug.Log(google.purchaseToken);
						}

						AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
						if (null != apple) {
							Debug.Log(apple.originalTransactionIdentifier);
							Debug.Log(apple.cancellationDate);
							Debug.Log(apple.quantity);
						}


					}
				}
				catch (IAPSecurityException)
				{
					Debug.Log("Invalid receipt, not unlocking content");
					// An invalid receipt is still returned as Complete, so the store treats the
					// transaction as finished, but no items are granted.
					return PurchaseProcessingResult.Complete;
				}
			}

			// Items are granted, and the purchase is recorded for lifetime value using the store's
			// localized price cast from decimal to float.
			Mimenia.SDK.Items.PlayerItems.purchase (e.purchasedProduct.definition.id);
			Player.Current.LifeTimeValue.RegisterPurchase(new PlayerValue.PurchaseData(e.purchasedProduct.receipt, e.purchasedProduct.transactionID,
				e.purchasedProduct.definition.id, e.purchasedProduct.metadata.isoCurrencyCode, (float)e.purchasedProduct.metadata.localizedPrice));
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
		{
			Debug.Log("Purchase failed: "+item.definition.id);
			Debug.Log(r);
		}

		public void OnInitializeFailed(InitializationFailureReason error) {
			Debug.Log ("Billing failed to initialize!");
			switch (error) {
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError ("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log ("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log ("No products available for purchase!");
				break;
			}
		}

		/// <summary>
		/// Also runs as Unity's Start message. It sets the shared IAPWrapper instance so that
		/// static Purchase calls reach this object.
		/// </summary>
		void Start()
		{
            IAPWrapper.Instance = this;
			var module = StandardPurchasingModule.Instance();

			var builder = ConfigurationBuilder.Instance(module);
			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(Mimenia.SDK.Config.BundleManager.publicMarketKey);

			// Add a product to sell / restore by way of its identifier, associating the general identifier
			// with its store-specific identifiers.
			string[] assets = BankBundles.bundles.ConvertAll(b => b.tag).ToArray();
			foreach(string asset in assets)
			{
				// Each tag doubles as the store-specific id; any unlisted platform falls back to
				// the Google Play store name.
				switch (Mimenia.SDK.Config.CurrentBundle.platform)
				{
					case Mimenia.SDK.Config.PlatformType.IOS:
						builder.AddProduct (asset, ProductType.Consumable, new IDs (){{asset, AppleAppStore.Name}});
						break;
					case Mimenia.SDK.Config.PlatformType.AMAZON:
						builder.AddProduct (asset, ProductType.Consumable, new IDs (){{asset, AmazonApps.Name}});
						break;
					case Mimenia.SDK.Config.PlatformType.ANDROID:
						builder.AddProduct (asset, ProductType.Consumable, new IDs (){{asset, GooglePlay.Name}});
						break;
					case Mimenia.SDK.Config.PlatformType.SAMSUNG:
						builder.AddProduct (asset, ProductType.Consumable, new IDs (){{asset, SamsungApps.Name}});
						break;
					default:
						builder.AddProduct (asset, ProductType.Consumable, new IDs (){{asset, GooglePlay.Name}});
						break;
				}
			}

			// ProcessPurchase relies on this validator, which is created only here.
			validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);


			// Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize (this, builder);
		}

		void OnTransactionsRestored(bool success)
		{
			Debug.Log("Transactions restored.");
		}

		void OnDeferred(Product item)
		{
			Debug.Log("Purchase deferred: " + item.definition.id);
		}
	}
}
