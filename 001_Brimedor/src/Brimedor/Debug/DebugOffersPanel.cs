/*
 * Debug panel with a location dropdown that can also list offers as instantiated entry rows. The
 * chosen location is kept in an instance field, so rebuilding the components shows the last choice
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using Brimedor.Village.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Debug
{
    public class DebugOffersPanel : AbstractDebugComponentPanel<DebugOffersPanel>
    {
        [SerializeField]
        private GameObject offerEntryPrefab;

        [SerializeField]
        private Transform offerContent;

        private List<string> locationNames;
        private List<string> offerFilterNames;
        private TrollsModel.LocationType location = LocationType.None;
        protected override void CreateComponents()
        {
            // Clears previously built items so repeated builds do not stack duplicate controls.
            DestroyItems();
            locationNames = System.Enum.GetNames(typeof(LocationType)).ToList();
            AddDropdown("Location", locationNames, OnLocationTypeChanged, System.Enum.GetName(typeof(LocationType), location));
        }

        private void OnLocationTypeChanged(int locationType)
        {
            // The dropdown index is cast straight to LocationType, which lines up only while the
            // enum's values run 0, 1, 2... in the same order GetNames returns them.
            location = (LocationType)locationType;
        }
        
        

        private void CreateOffers(IEnumerable<Offer> offers)
        {
            // Existing rows are destroyed first so the list shows only the given offers.
            offerContent.DestroyChildren();
            foreach (var offer in offers)
            {
                var offerEntry = offerContent.InstantiateChild<DebugOfferEntry>(offerEntryPrefab);
                offerEntry.UpdateLayout(offer);
            }
        }
    }
}
