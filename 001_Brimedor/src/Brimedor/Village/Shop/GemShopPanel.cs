/*
 * Gem shop dialog that lists gem offers from the offer service. Each layout pass returns the
 * previous entries to the pool, shows the loading panel and asks for offers asynchronously. The
 * callback sorts them and places special offers under their own parent with their own prefab. A
 * completed real-money purchase triggers the same pass, so the list reloads.
 */
namespace Brimedor.Village.Shop
{
	using System.Collections.Generic;
	using Brimedor.StateMachine;
	using Polyglot;
	using UnityEngine;
	using Village;
	using Village.UI;
	public class GemShopPanel : StateDialogSingleton<GemShopPanel>
	{
		/// <summary>
		/// Static, set by callers before opening; its MinimumValue filters the offer request, and 0
		/// is used when it is null.
		/// </summary>
		public static GemShopContext Context;

		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private StateDesc offState;

		[SerializeField]
		private GameObject specialPrefab;

		[SerializeField]
		private GameObject prefab;

		[SerializeField]
		private Transform specialParent;

		[SerializeField]
		private Transform parent;

		[SerializeField]
		private ContentPanel entries;

		[SerializeField]
		private ContentPanel loading;

		[SerializeField]
		private ContentPanel noOffers;

		private List<GemShopEntry> shopItems = new List<GemShopEntry>(6);

		protected override void Initialize()
		{
			base.Initialize();
			// Removing before adding keeps the handler attached once even if Initialize runs
			// again.
			RealMoneyStore.PurchaseComplete -= OffersOnPurchaseComplete;
			RealMoneyStore.PurchaseComplete += OffersOnPurchaseComplete;
		}

		private void OffersOnPurchaseComplete()
		{
			UpdateLayout();
		}

		protected override void Open()
		{
			base.Open();
			UpdateLayout();
		}

		private void UpdateLayout()
		{
			title.Key = "GEM_SHOP_TITLE";

			if (prefab == null)
			{
				Log.ErrorNullRef(Name, "shopEntryPrefab", this);
				return;
			}

			for (int index = 0; index < shopItems.Count; index++)
			{
				GemShopEntry item = shopItems[index];
				// Each entry goes back to the pool of the prefab it came from, chosen by its
				// offer's Special flag.
				if (item.Offer.Special)
				{
					PoolService.Put(specialPrefab, item.GameObject);
				}
				else
				{
					PoolService.Put(prefab, item.GameObject);
				}
			}

			shopItems.Clear();

			SetContentActive(ShopState.Loading);

			Offers.Instance.FindGemOffer(Context != null ? Context.MinimumValue : 0, OnOffersFound);
		}

		private void OnOffersFound(List<Offer> offers)
		{
			if (offers == null || offers.Count <= 0)
			{
				SetContentActive(ShopState.NoOffers);
				return;
			}

			SetContentActive(ShopState.HasOffers);

			// Sorting happens before entries are created, so the on-screen order follows
			// PlayerEntityService.SortOrder.
			offers.Sort(PlayerEntityService.SortOrder);
			var special = false;
			for (int index = 0; index < offers.Count; index++)
			{
				Offer offer = offers[index];
				if (offer.Special)
				{
					GemShopEntry shopItem = AddOffer(specialPrefab, specialParent);
					shopItem.UpdateSpecialLayout(offer);

					special = true;
				}
				else
				{
					GemShopEntry shopItem = AddOffer(prefab, parent);
					shopItem.UpdateLayout(offer);
				}
			}

			// The special section stays hidden unless at least one special offer was placed.
			specialParent.gameObject.SetActive(special);
		}

		private GemShopEntry AddOffer(GameObject entryPrefab, Transform entryParent)
		{
			var entry = PoolService.Get<GemShopEntry>(entryPrefab, entryParent);
			if (entry == null)
			{
				Log.ErrorNullRef(Name, "entry", this);
				return null;
			}

			shopItems.Add(entry);
			return entry;
		}

		private void SetContentActive(ShopState shopState)
		{
			entries.SetActive(shopState == ShopState.HasOffers);
			loading.SetActive(shopState == ShopState.Loading);
			noOffers.SetActive(shopState == ShopState.NoOffers);
		}
	}
}
