// Stand-in for Unity's engine: Unity IAP, a billing stand-in. Initialisation succeeds at once; a purchase
// answers unpaid (PaymentDeclined) unless a test sets StandardPurchasingModule.TestStoreApprovesPurchases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
	public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
	public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }
	public enum PurchaseFailureReason { PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3, UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7 }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		// For tests only: nothing in the game or the Player sets it.
		public static bool TestStoreApprovesPurchases;

		// The test store signs its receipts with its own key; a server checks them with the public half.
		internal static readonly RSA TestStoreKey = RSA.Create(2048);
		public static byte[] TestStorePublicKey { get { return TestStoreKey.ExportSubjectPublicKeyInfo(); } }

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	// No store gives a price here.
	public class ProductMetadata
	{
		/// <summary>
		/// Fixed at zero in USD, so localizedPriceString always reads "$0.00"; Unity takes both
		/// from the store.
		/// </summary>
		public decimal localizedPrice { get { return 0m; } }
		public string isoCurrencyCode { get { return "USD"; } }
		public string localizedPriceString { get { return localizedPrice.ToString("C", CultureInfo.GetCultureInfo("en-US")); } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; internal set; }
		internal string transactionID { get; set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products) { all = products; }
		public Product[] all { get; private set; }
		internal Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored; in Unity they supply the stores that the builder configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// OnInitialized runs inside this call, before Initialize returns and even with no
			// products; Unity answers later, once the store has replied.
			listener.OnInitialized(new StoreController(listener, builder.m_Products.Select(d => new Product(d)).ToArray()), new ExtensionProvider());
		}

		sealed class ExtensionProvider : IExtensionProvider { }

		sealed class StoreController : IStoreController
		{
			readonly IStoreListener m_Listener;
			readonly HashSet<Product> m_Pending = new HashSet<Product>();

			public StoreController(IStoreListener listener, Product[] products) { m_Listener = listener; this.products = new ProductCollection(products); }

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(string productId)
			{
				var product = products.WithID(productId);
				if (product == null)
					m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				else if (m_Pending.Contains(product))
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				else if (!StandardPurchasingModule.TestStoreApprovesPurchases)
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				else
				{
					product.transactionID = Guid.NewGuid().ToString("N");
					product.receipt = Receipt(product);
					m_Pending.Add(product);
					// ProcessPurchase is called inside InitiatePurchase, where Unity calls it
					// later from the store's reply; a Pending answer keeps the product blocked
					// until ConfirmPendingPurchase.
					if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
						m_Pending.Remove(product);
				}
			}

			public void ConfirmPendingPurchase(Product product) { m_Pending.Remove(product); }

			// A Google Play style receipt: the payload holds the purchase json and a signature over it.
			static string Receipt(Product product)
			{
				string json = JsonConvert.SerializeObject(new
				{
					orderId = product.transactionID,
					productId = product.definition.storeSpecificId,
					purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					purchaseState = 0,
					purchaseToken = product.transactionID
				});
				string signature = Convert.ToBase64String(StandardPurchasingModule.TestStoreKey.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
				string payload = JsonConvert.SerializeObject(new { json, signature });
				return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload });
			}
		}
	}
}
