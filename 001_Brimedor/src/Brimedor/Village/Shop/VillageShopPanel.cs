/*
 * Bundle offer dialog. Open renders the static Context offer into the OfferContentPanel slots:
 * upgrades first, then one currency fill-up, then one worker, with leftover slots hidden. It sets
 * rebate, total value and price, wires the purchase button, drives the animator with the number of
 * visible slots and loads a guide; Close resets that count and hides the guide.
 */
namespace Brimedor.Village.Shop
{
	using System.Collections;
	using System.Collections.Generic;
	using TrollsModel;
	using TrollsModel.Rules;
	using Polyglot;
	using UnityEngine;

	public class VillageShopPanel : StateDialogSingleton<VillageShopPanel>
	{
		/// <summary>
		/// Must be set before Open; UpdateLayout dereferences it and its upgrade list without a
		/// null check.
		/// </summary>
		public static Offer Context { get; set; }

		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private FloatLabel rebate;

		[SerializeField]
		private Animator animator;

		[State("Brimedor.Village.Shop", null)]
		[SerializeField]
		private List<OfferContentPanel> offerContents;

		[SerializeField]
		private IntLabel totalValue;

		[SerializeField]
		private CurrencyButtonContent button;

		/// <summary>
		/// Waits until rules and progress are ready before turning the panel off.
		/// </summary>
		public override IEnumerator Start()
		{
			while (WaitForRulesAndProgress.Wait)
			{
				yield return null;
			}

			TurnOff();
		}

		/// <summary>
		/// Builds a fixed sample content: 1000 gold worth 800 gems, a worker worth 500, and Knight
		/// and EliteGuardian upgrades at level 3 worth 800 each.
		/// </summary>
		private DbOfferContent CreateDebugContent()
		{
			var content = new DbOfferContent();
			content.Currency = Currency.Gold;
			content.Amount = 1000;
			content.CurrencyGemValue = 800;
			content.Worker = true;
			content.WorkerGemValue = 500;

			var offer1 = new DbOfferUpgrade();
			offer1._id = (byte) UpgradeId.Knight;
			offer1.Level = 3;
			offer1.GemValue = 800;

			var offer2 = new DbOfferUpgrade();
			offer2._id = (byte) UpgradeId.EliteGuardian;
			offer2.Level = 3;
			offer2.GemValue = 800;

			content.Upgrades = new List<DbOfferUpgrade> {offer1, offer2};

			return content;
		}

		protected override void Open()
		{
			base.Open();
			UpdateLayout(Context);
		}

		protected override void Close()
		{
			if (animator)
			{
				animator.SetInteger("Count", 0);
			}
			else
			{
				Log.ErrorNullRef("VillageShopPanel", "animator", this);
			}

			Guide.Off();
			base.Close();
		}

		private void UpdateLayout(Offer context)
		{
			title.Key = context.NameLocalizationKey;

			DbOffer dbOffer = context.DbOffer;

			UnityEngine.Debug.Log(RestTools.ToJson(dbOffer));

			DbOfferContent offerContent = dbOffer.Content;
			List<DbOfferUpgrade> dbOfferUpgrades = offerContent.Upgrades;

			bool workerOffered = false;
			bool currencyOffered = false;
			for (var index = 0; index < offerContents.Count; index++)
			{
				OfferContentPanel offerContentPanel = offerContents[index];
				// Example with four slots, two upgrades, a valid currency and a worker: slots 0
				// and 1 show upgrades, slot 2 the currency and slot 3 the worker. Upgrades beyond
				// the slot count are not shown.
				DbOfferUpgrade dbOfferUpgrade = index < dbOfferUpgrades.Count ? dbOfferUpgrades[index] : null;

				if (dbOfferUpgrade != null)
				{
					offerContentPanel.UpdateLayout(dbOfferUpgrade);
				}
				else
				{
					if (!currencyOffered && offerContent.CurrencyValue.IsValid())
					{
						offerContentPanel.UpdateLayout(offerContent.CurrencyValue, offerContent.CurrencyGemValue);
						currencyOffered = true;
					}
					else if (!workerOffered && offerContent.Worker)
					{
						offerContentPanel.UpdateLayout(offerContent.Worker, offerContent.WorkerGemValue);
						workerOffered = true;
					}
					else
					{
						offerContentPanel.CanvasGroup.alpha = 0;
					}
				}
			}

			rebate.PercentValue = dbOffer.Rebate;
			totalValue.Value = offerContent.TotalGemValue;

			button.UpdateButton(context.Price);
			button.SetListener(() => { OnPurchase(context); });

			// Counts the slots left with alpha above 0; in the four-slot example that is 4.
			animator.SetInteger("Count", offerContents.CountAll((OfferContentPanel offer) => offer.CanvasGroup.alpha > 0));

			SceneService.LoadGuide(this, Location,
				new TrollsModel.TutorialRules.GuideRule(context.GuideLocationKey, false, true) { Position = TrollsModel.TutorialRules.GuidePosition.BottomLeft });
		}

		private void OnPurchase(Offer offer)
		{
			Offers.Purchase(offer, Brimedor.StateMachine.FSMService.GoBackInStack);
		}
	}
}
