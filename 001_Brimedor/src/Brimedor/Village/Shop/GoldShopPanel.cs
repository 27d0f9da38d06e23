/*
 * Gold shop dialog that lists the offers for its location. Open uses a RenderTexture from the
 * state-machine context as the dialog background, loads the currency display and rebuilds the
 * list. Each rebuild returns pooled entries, shows loading and fills entries when the offer
 * callback arrives.
 */
namespace Brimedor.Village.Shop
{
	using System.Collections.Generic;
	using TrollsModel;
	using Polyglot;
	using Brimedor.StateMachine;
	using UI;
	using UnityEngine.UI;
	using UnityEngine;

	public class GoldShopPanel : StateDialogSingleton<GoldShopPanel>
	{
		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private StateDesc offState;

		[SerializeField]
		private GameObject shopEntryPrefab;

		[SerializeField]
		private Transform parent;
		
		[SerializeField]
		private ContentPanel entries;

		[SerializeField]
		private ContentPanel loading;

		[SerializeField]
		private ContentPanel noOffers;

		private List<GoldShopEntry> shopItems = new List<GoldShopEntry>(6);

		protected override void Open()
		{
			title.Key = "GOLD_SHOP_TITLE";
			base.Open();
			// A context that is not a RenderTexture becomes null here and clears the background
			// texture.
			RenderTexture renderTexture = FSMStack.GetContext(Scene.State) as RenderTexture;
			DialogPanel.Background.texture = renderTexture;
			SceneService.LoadCurrency(this);
			UpdateLayout();
		}

		private void UpdateLayout()
		{
			if (shopEntryPrefab == null)
			{
				Log.ErrorNullRef(Name, "shopEntryPrefab", this);
				return;
			}

			for (int index = 0; index < shopItems.Count; index++)
			{
				GoldShopEntry item = shopItems[index];
				PoolService.Put(shopEntryPrefab, item.GameObject);
			}
			// Clearing after returning the entries keeps shopItems matched to what is on screen.
			shopItems.Clear();

			SetContentActive(ShopState.Loading);

			Offers.Instance.Find(Location, OnOffersFound);
		}

		private void OnOffersFound(List<Offer> offers)
		{
			if (offers == null || offers.Count <= 0)
			{
				SetContentActive(ShopState.NoOffers);
				return;
			}

			SetContentActive(ShopState.HasOffers);
			for (int index = 0; index < offers.Count; index++)
			{
				Offer offer = offers[index];
				GoldShopEntry shopItem = PoolService.Get<GoldShopEntry>(shopEntryPrefab, parent);
				// A failed pool fetch stops the loop; entries added before it stay listed.
				if (shopItem == null)
				{
					Log.ErrorNullRef(Name, "entry", this);
					return;
				}

				shopItem.UpdateLayout(offer);
				shopItems.Add(shopItem);
			}
		}

		private void SetContentActive(ShopState shopState)
		{
			entries.SetActive(shopState == ShopState.HasOffers);
			loading.SetActive(shopState == ShopState.Loading);
			noOffers.SetActive(shopState == ShopState.NoOffers);
		}

		/// <summary>
		/// Called after a gold entry's purchase completes; plays the spend sound and rebuilds the
		/// list through the singleton.
		/// </summary>
		public static void PurchaseEntry()
		{
			Sound.Instance.PlaySpendGems();
			Instance.UpdateLayout();
		}
	}
}
