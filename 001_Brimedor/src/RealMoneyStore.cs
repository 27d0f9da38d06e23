/*
 * Registers each offer that has a product id as a consumable with Unity IAP once rules have
 * loaded. It then serves purchase and price requests through the store controller that Unity IAP
 * hands back in OnInitialized. A completed purchase stays pending while its Google receipt and
 * signature go to the login server. Only the server's callback confirms the purchase, logs the
 * transaction and raises PurchaseComplete, and InitiatePurchase and Cost depend on OnInitialized
 * having run first.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Purchasing;

public class RealMoneyStore : Singleton<RealMoneyStore>, IStoreListener
{
	/// <summary>
	/// Raised only from OnVerified, after a purchase is confirmed; it stays null until something
	/// subscribes.
	/// </summary>
	public static event System.Action PurchaseComplete;

	/// <summary>
	/// Stays null until OnInitialized runs, so InitiatePurchase and Cost check it and back out
	/// instead of throwing.
	/// </summary>
	private IStoreController Controller { get; set; }
	private IExtensionProvider Extensions { get; set; }
	
	[UsedImplicitly]
	IEnumerator Start()
	{
		// The product list comes from Rules, so registration waits one frame at a time until the
		// rules are loaded.
		while (!Rules.IsLoaded)
			yield return null;

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		if (builder == null)
		{
			Log.ErrorNullRef("Purchasing", "builder", this);
			yield break;
		}

		var offerRules = Rules.Offers.Values
			.Where(rule => !string.IsNullOrEmpty(rule.ProductId))
			.ToList();
		
		foreach (var offerRule in offerRules)
		{
			if (offerRule == null)
				continue;
			
			var productId = offerRule.ProductId;
			if (string.IsNullOrEmpty(productId))
			{
				Log.ErrorNullRef("Purchasing", offerRule.Name + ".ProductId", this);
				continue;
			}

			// Registering every product as Consumable lets the same product id be bought again and
			// again.
			builder.AddProduct(productId, ProductType.Consumable);
		}

		try
		{
			// Initialization completes later through OnInitialized or OnInitializeFailed on this
			// listener; the catch only sees exceptions thrown during the call itself.
			UnityPurchasing.Initialize(this, builder);
		}
		catch (Exception e)
		{
			Log.Error("Purchasing", ErrorCode.InvocationFailed, "UnityPurchasing.Initialize() failed with error: " + e, null);
		}

		yield return null;
	}

	public void InitiatePurchase(string purchaseId)
	{
		if (Controller == null)
		{
			Log.Error("Purchasing", ErrorCode.OutOfScope, $"Could not initiate purchase due to store controller not initialized on platform {LoginServer.DevicePlatform}.", this);
			return;
		}
		Controller.InitiatePurchase(purchaseId);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArgs)
	{
		var product = eventArgs.purchasedProduct;
		if (product == null)
		{
			Log.ErrorNullRef("Purchasing", "eventArgs.purchasedProduct", this);
			// Returning Pending keeps the transaction open in Unity IAP until
			// ConfirmPendingPurchase is called, so it can be delivered to this method again.
			return PurchaseProcessingResult.Pending;
		}

		string signature = null;
		// The receipt is a Unity JSON wrapper whose Payload is itself a JSON string holding the
		// Google order json and its signature, so it is decoded twice.
		var unityReceipt = RestTools.JsonToObject<UnityReceipt>(product.receipt);
		var googleReceipt = RestTools.JsonToObject<GoogleReceiptPayload>(unityReceipt.Payload);
		signature = googleReceipt.signature;
		var req = new GooglePurchaseRequest
		{
			Receipt = googleReceipt.json,
			Signature = googleReceipt.signature
		};

		// The callback ignores res and passes the product and signature straight to OnVerified.
		LoginServer.Execute("VerifyReceipt/" + LoginServer.StorePlatform, req, res => OnVerified(eventArgs.purchasedProduct, signature));
		return PurchaseProcessingResult.Pending;
	}

	void OnVerified(Product product, string signature)
	{
		// Closes the pending transaction left open by ProcessPurchase's Pending result.
		Controller.ConfirmPendingPurchase(product);
		AnalyticsService.LogTransaction(
			product.definition.storeSpecificId,
			product.metadata.localizedPrice,
			product.metadata.isoCurrencyCode,
			product.receipt,
			signature);
		if (PurchaseComplete != null)
			PurchaseComplete();
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Controller = controller;
		Extensions = extensions;
		if (Controller == null)
			Log.Error("Purchasing", ErrorCode.NullReference, $"Controller null on initialization on platform {LoginServer.DevicePlatform}.", this);
	}

	/// <summary>
	/// Gives the store's localized price text, or an empty string when the store isn't initialized,
	/// the id is null or empty, or no product has that id.
	/// </summary>
	public string Cost(string productId)
	{
		if (Controller == null || string.IsNullOrEmpty(productId))
			return string.Empty;
			
		// Matches on definition.id, the same id that Start registered from the offer rules.
		var product = Controller.products.all.FindFirstOrDefault(entry => entry.definition.id == productId);
		if (product == null)
			return string.Empty;

		return product.metadata.localizedPriceString;
	}

	/// <summary>
	/// RestTools.JsonToObject fills these fields from receipt JSON; UsedImplicitly marks them as
	/// set that way instead of in code.
	/// </summary>
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	class UnityReceipt
	{
		public string Payload;
	}

	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	class GoogleReceiptPayload
	{
		public string json;
		public string signature;
	}
}
