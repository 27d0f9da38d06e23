/*
 * Shows a localized system popup asking to buy a shop item, with Cancel and Buy buttons; whichever
 * button is pressed, the callback only closes the popup.
 */
using System;

using Brimedor;
using UnityEngine;
public class EditorPurchaseDialog : Singleton<EditorPurchaseDialog>
{
	public string ShopItem { get; set; }

	public void Start()
	{
	}

	private void InstanceOnOnShopInitialized(bool b)
	{
	}

	public void Show(string shopItemDesc)
	{
		// Kept on the singleton so the item is still readable after Show returns.
		ShopItem = shopItemDesc;

		Singleton<PopupService>.Instance.ShowSystemPopup(
			Polyglot.Localization.Get("Shop.PurchaseDialog.Title"),
			Polyglot.Localization.Get("Shop.PurchaseDialog.Message").Replace("[#item]", shopItemDesc).Replace("[#cost]", shopItemDesc),
			CurrentCallback,
			Polyglot.Localization.Get("Shop.PurchaseDialog.Cancel"),
			Polyglot.Localization.Get("Shop.PurchaseDialog.Buy"));
	}

	private void CurrentCallback(string button)
	{
		Singleton<PopupService>.Instance.CloseSystemPopup();
	}
}
