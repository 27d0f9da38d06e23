/*
 * Shows the worker shop dialog. On open it looks up the offers for this panel's Location and binds
 * the first one's price to the single purchase button. The button's listener, set once in
 * Initialize, buys that stored offer. A successful purchase steps the state machine back one entry
 * in its stack, and closing the dialog finishes the tutorial if it is current at this Location.
 */
using System.Linq;
using Polyglot;
using Brimedor.StateMachine;
using TrollsModel;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village.Shop {
    public class WorkerShopPanel : StateDialogSingleton<WorkerShopPanel> {
        [SerializeField] private LocalizedText screenTitle;
        [SerializeField] private CurrencyButtonContent button;
        /// <summary>
        /// Set only by the Open callback, so it stays null until offers arrive and a purchase press
        /// before then does nothing.
        /// </summary>
        private Offer offer;

        protected override void Initialize() {
            base.Initialize();
            
            if (screenTitle != null) {
                screenTitle.Key = "WORKERSHOP_TITLE";
            } else {
                Log.ErrorNullRef("WorkerShopPanel", "screenTitle", this);
            }

            if (button != null) {
                button.SetListener(OnPurchaseWorker);
            } else {
                Log.ErrorNullRef("WorkerShopPanel", "button", this);    
            }
        }

        protected override void Open() {
            base.Open();
            Offers.Instance.Find(Location, offers => {
                if (offers == null || offers.Count <= 0) {
                    return;
                }

                if (button == null) {
                    Log.ErrorNullRef("WorkerShopPanel", "button", this);
                    return;
                }
                // Only the first offer is used: with three offers, the first in list order is the
                // one priced and bought.
                offer = offers.First();
                button.UpdateButton(offer.Price, true, false);
            });
        }

        protected override void Close() {
            base.Close();
            if (Tutorials.IsCurrentTutorial(Location)) {
                Tutorials.FinishCurrentTutorial();
            }
        }

        private void OnPurchaseWorker() {
            if (offer != null) {
                Offers.Purchase(offer, SuccessAndClose);
            }
        }

        private void SuccessAndClose() {
            FSMService.GoBackInStack();
        }
    }
}
