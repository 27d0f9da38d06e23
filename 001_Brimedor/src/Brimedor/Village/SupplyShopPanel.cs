/*
 * Shows a supply shop dialog that fetches one offer for the supply shop location and lets the
 * player buy it or leave. Opening sets the title key, shows the loading content and asks Offers
 * for an offer. The callback stores the offer and switches to either the offer content or the
 * no-offers content. Buying purchases the stored offer if there is one, then goes back in the
 * state stack. Closing finishes the current tutorial when it belongs to this location.
 */
using Brimedor.StateMachine;
using Brimedor.Village.Shop;
using Polyglot;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Serialization;
using TrollsModel;

namespace Brimedor.Village
{
    public class SupplyShopPanel : StateDialogSingleton<SupplyShopPanel>
    {
        [SerializeField]
        private Transform behindContent = null;

        [SerializeField]
        private LocalizedText screenDescription = null;

        [State("Brimedor.Village", null)]
        [SerializeField]
        private MissingCurrencyContent supply = null;

        [FormerlySerializedAs("loadingOffer")]
        [SerializeField]
        private GameObject loading = null;

        [FormerlySerializedAs("noOffer")]
        [SerializeField]
        private ButtonContent noOffers = null;

        /// <summary>
        /// Set only when an offer arrives; while it is null, OnPurchaseSupply goes back without
        /// buying anything.
        /// </summary>
        private Offer foundOffer = null;

        protected override void Initialize()
        {
            base.Initialize();
            supply.SetListener(OnPurchaseSupply);
            noOffers.SetListener(Exit);
        }

        private void Exit()
        {
            Sound.Instance.PlayClick();
            FSMService.GoBackInStack();
        }

        public override void DoAction(TutorialRule tutorial, TutorialActionRule action)
        {

        }

        private void OnPurchaseSupply()
        {
            Sound.Instance.PlayClick();

            if (foundOffer != null)
            {
                // The return is passed as the callback, so it happens after Offers handles the
                // purchase rather than right away.
                Offers.Purchase(foundOffer, SuccessAndClose);
            }
            else
            {
                SuccessAndClose();
            }
        }

        private void SuccessAndClose()
        {
            FSMService.GoBackInStack();
        }

        protected override void Close()
        {
            base.Close();
            // Only a tutorial tied to this dialog's Location is finished, so closing during
            // another tutorial leaves that tutorial running.
            if (Tutorials.IsCurrentTutorial(Location))
            {
                Tutorials.FinishCurrentTutorial();
            }
        }

        protected override void Open()
        {
            base.Open();
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            screenDescription.Key = "MISSING_CURRENCY_SUPPLY_TITLE";
            // Loading stays visible until OnOffersFound receives the result.
            SetContentActive(ShopState.Loading);
            Singleton<Offers>.Instance.FindOne(LocationType.SupplyShop, OnOffersFound);
        }

        private void OnOffersFound(Offer offer)
        {
            if (offer != null)
            {
                SetContentActive(ShopState.HasOffers);
                foundOffer = offer;
                supply.UpdateLayout(offer, false);
            }
            else
            {
                SetContentActive(ShopState.NoOffers);
            }
        }

        /// <summary>
        /// Exactly one of the three contents is active for each state. For example, NoOffers hides
        /// supply and loading and shows only noOffers.
        /// </summary>
        private void SetContentActive(ShopState shopState)
        {
            supply.SetActive(shopState == ShopState.HasOffers);
            loading.SetActive(shopState == ShopState.Loading);
            noOffers.SetActive(shopState == ShopState.NoOffers);
        }
    }
}
