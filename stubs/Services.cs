// Stand-ins for the services the scripts call: not Unity's. Analytics, the ad and the notifications
// print what they receive; the store answers unpaid; the receipt validator verifies nothing and
// refuses every receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.Analytics
{
	public static class AnalyticsEvent
	{
		public static void Custom(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>
		/// Always ready here; the real service reports false until an ad has loaded.
		/// </summary>
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("ad: a blank " + placementId + " played to the end");
			// The result arrives at once, inside Show, as Finished; the real one arrives later and
			// can be Skipped or Failed.
			showOptions.resultCallback(ShowResult.Finished);
		}
	}
}

namespace UnityEngine.Purchasing
{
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

	public interface IExtensionProvider { }

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public enum ProductType { Consumable }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseFailureReason { PaymentDeclined }

	public enum PurchaseProcessingResult { Complete, Pending }

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The product type is ignored.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id));
			return this;
		}
	}

	/// <summary>The store knows no prices and takes no payment: every purchase fails as unpaid.</summary>
	public static class UnityPurchasing
	{
		class Store : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				Debug.Log("store: " + product.definition.id + " was not paid");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = new ProductCollection(builder.products) };
			// Answers at once, inside Initialize; real initialization reports later and can fail.
			listener.OnInitialized(store, store);
		}
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		public ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Always empty here, where a real store fills in a localized price.
		/// </summary>
		public string localizedPriceString = "";
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt;

		public Product(string id, string receipt = null)
		{
			definition = new ProductDefinition { id = id, storeSpecificId = id };
			this.receipt = receipt;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	/// <summary>Verifies nothing: every receipt is refused.</summary>
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("the stand-in validator accepts no receipt");
		}
	}

	/// <summary>The generated store-key class: no key is made, so the data is empty.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return Array.Empty<byte>(); }
	}

	/// <summary>The generated store-key class: no key is made, so the data is empty.</summary>
	public static class AppleTangle
	{
		public static byte[] Data() { return Array.Empty<byte>(); }
	}
}

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Star }

	/// <summary>There is no device: notifications are printed, not scheduled.</summary>
	public static class NotificationManager
	{
		public static void CancelAll() { Debug.Log("notifications: all cancelled"); }

		public static void Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
		{
			Debug.Log("notification in " + delay.ToString(@"hh\:mm\:ss") + ": " + title + " " + message);
		}
	}
}
