/*
 * Base for dialogs shown when the player lacks a currency. Open pulls a MissingCurrencyContext
 * from the state-machine stack, stores it in Context and lets the subclass fill the layout.
 * Initialize wires the content button to the subclass's OnContentButton and the no-offer button to
 * going back. SetContentActive switches between offer content, loading text and the no-offer
 * message, and SuccessAndClose runs the context's Success callback before leaving the state.
 */
namespace Brimedor.Village
{
	using System;
	using Brimedor.StateMachine;
	using Shop;
	using TrollsModel;
	using TrollsModel.Rules;
	using Polyglot;
	using UnityEngine;
	
	public abstract class MissingCurrencyPanel<T> : StateDialogSingleton<T> where T : class
	{
		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private MissingCurrencyContent currencyContent;

		[SerializeField]
		private TextContent loading;

		[SerializeField]
		private NoOfferContent noOffer;

		protected abstract void OnContentButton();

		public MissingCurrencyContext Context { get; set; }

		private void UpdateText()
		{
			// Keys derive from the location's enum name in upper case, so a Village location
			// yields VILLAGE_TITLE, VILLAGE_LOADING and VILLAGE_NO_OFFER.
			string keyPrefix = Enum.GetName(typeof(LocationType), Location).ToUpper();
			title.Key = keyPrefix + "_TITLE";
			loading.Key = keyPrefix + "_LOADING";
			noOffer.UpdateLayout(keyPrefix + "_NO_OFFER");
		}

		protected override void Initialize()
		{
			base.Initialize();
			UpdateText();

			currencyContent.SetListener(OnContentButton);
			noOffer.SetListener(OnExit);
		}

		protected void UpdateContent(CurrencyValue currencyCount, CurrencyValue cost)
		{
			SetContentActive(ShopState.HasOffers);
			currencyContent.UpdateLayout(currencyCount, cost);
		}

		protected void UpdateContent(Offer offer)
		{
			if (offer != null)
			{
				SetContentActive(ShopState.HasOffers);
				currencyContent.UpdateLayout(offer);
			}
			else
			{
				SetContentActive(ShopState.NoOffers);
			}
		}

		protected override void Open()
		{
			base.Open();
			object obj = FSMStack.GetContext(Scene.State);
			MissingCurrencyContext missingResource = obj as MissingCurrencyContext;
			// A null context or a context of another type leaves missingResource null and is
			// caught here before UpdateLayout.
			if (missingResource == null)
			{
				Log.ErrorNullRef("MissingResource", "MissingCurrencyContext", this);
				return;
			}

			// Context must be set before any button path reaches SuccessAndClose, which reads it
			// without a null check.
			Context = missingResource;
			UpdateLayout(missingResource);
		}

		protected virtual void UpdateLayout(MissingCurrencyContext context)
		{
			SetContentActive(ShopState.HasOffers);
			UpdateContent(context.CurrencyValue, CurrencyValue.None);
		}

		protected void SetContentActive(ShopState shopState)
		{
			// Each state enables only its own panel, so the three never show together.
			currencyContent.SetActive(shopState == ShopState.HasOffers);
			loading.SetActive(shopState == ShopState.Loading);
			noOffer.SetActive(shopState == ShopState.NoOffers);
		}

		private void OnExit()
		{
			Sound.Instance.PlayClick();
			Brimedor.StateMachine.FSMService.GoBackInStack();
		}

		public override void DoAction(TrollsModel.TutorialRules.TutorialRule tutorial, TrollsModel.TutorialRules.TutorialActionRule action)
		{
		}

		#region Harvest
		protected void OnHarvestGold()
		{
			OnHarvestAll(Currency.Gold);
		}

		protected void OnHarvestSupply()
		{
			OnHarvestAll(Currency.Supply);
		}

		private void OnHarvestAll(Currency currency)
		{
			Sound.Instance.PlayClick();
			Harvest.Instance.HarvestAll(currency);
			SuccessAndClose();
		}
		#endregion

		protected void SuccessAndClose()
		{
			// Success is optional; going back in the stack happens whether or not it is set.
			if (Context.Success != null)
			{
				Context.Success();
			}

			Brimedor.StateMachine.FSMService.GoBackInStack();
		}

		protected override void Close()
		{
			base.Close();
			// Closing also ends the running tutorial when it belongs to this dialog's location.
			if (Tutorials.IsCurrentTutorial(Location))
			{
				Tutorials.FinishCurrentTutorial();
			}
		}
	}
}
