/*
 * Fetches offers from the server and handles buying them. Find and FindGemOffer post a
 * location-filtered request and keep only records whose Location matches. OnOffersReceived then
 * drops records with no local rule, stores the result and passes it to the callback. Purchase
 * routes premium offers to the real-money store and other offers to a server purchase paid in game
 * currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Offers : Singleton<Offers>
{
    public Offers() { }

    private DateTime nextVillageOfferCheck = DateTime.MinValue;


    public static void Purchase(Offer offer, Action onSuccess = null)
    {
        if (offer == null)
        {
            Log.WarnNullRef("Offer", "offer");
            return;
        }

        // onSuccess is only passed along for currency purchases.
        if (offer.Premium) { PurchaseForRealMoney(offer); }
        else { PurchaseForCurrency(offer, onSuccess); }
    }

    private static void PurchaseForRealMoney(Offer offer)
    {
        string productId = offer.ProductId;
        RealMoneyStore.Instance.InitiatePurchase(productId);
    }

    private static void PurchaseForCurrency(Offer offer, Action onSuccess)
    {
        if (!Currencies.Has(offer.Price))
        {
            // When funds are short, the popup is given a retry action that runs the purchase.
            PopupService.Instance.ShowCantAffordPopup(offer.Price, () => DoPurchase(offer, onSuccess));
            return;
        }

        DoPurchase(offer, onSuccess);
    }

    public void Find(TrollsModel.LocationType location, Action<List<Offer>> callback)
    {
        RestTools.Post(
            "Offers/Find",
            new OfferRequest {Location = location.ToString()},
            (string err, List<DbOffer> dbOffers) => OfferCallback(err, dbOffers, location, callback));
    }

    private void OfferCallback(string err, List<DbOffer> dbOffers, TrollsModel.LocationType location,
        Action<List<Offer>> callback)
    {
        // On error the callback is never invoked, so callers get no result at all.
        if (!string.IsNullOrEmpty(err)) { return; }

        if (dbOffers == null)
        {
            Log.WarnNullRef("Offer", "dbOffers", this);
            return;
        }

        var dbList = dbOffers
            .Where(offer => offer != null && offer.Location == Enum.GetName(typeof(TrollsModel.LocationType), location))
            .ToList();
        OnOffersReceived(callback, dbList);
    }

    public void FindOneVillageOffer(Action<Offer> callback)
    {
        // Checks run at most once an hour, and calls inside that window receive null immediately.
        if (nextVillageOfferCheck >= Clock.UtcNow)
        {
            callback(null);
            return;
        }

        // The next check is scheduled before the request is sent, so a failed or empty request
        // also waits an hour.
        nextVillageOfferCheck = Clock.UtcNow.AddHours(1);
        FindOne(TrollsModel.LocationType.Village, callback);
    }

    /// <summary>
    /// MinimumGems is sent to the server, and the results are filtered to the gem shop location.
    /// </summary>
    public void FindGemOffer(int mimimumGems, Action<List<Offer>> callback)
    {
        string location = Enum.GetName(typeof(TrollsModel.LocationType), TrollsModel.LocationType.GemShop);
        RestTools.Post(
            "Offers/Find",
            new OfferRequest
            {
                Location = location,
                MinimumGems = mimimumGems
            },
            (string err, List<DbOffer> dbOffers) =>
            {
                if (!string.IsNullOrEmpty(err)) { return; }

                if (dbOffers == null)
                {
                    Log.ErrorNullRef("Offer", "dbOffers", this);
                    return;
                }
                
                OnOffersReceived(callback, dbOffers.Where(offer => offer != null && offer.Location == location));
            });
    }

    public void FindOne(TrollsModel.LocationType location, Action<Offer> callback)
    {
        Find(location, list => { callback(list.FirstOrDefault()); });
    }

    private void OnOffersReceived(Action<List<Offer>> callback, IEnumerable<DbOffer> dbOffers)
    {
        // Offers with no matching local rule are left out of both CurrentOffers and the callback.
        var converted = dbOffers.Select(dbOffer => new Offer(dbOffer)).Where(offer => offer.Rule != null).ToList();
        CurrentOffers = converted;
        callback(converted);
    }

    static List<Offer> CurrentOffers { get; set; }

    static void DoPurchase(Offer offer, Action onSuccess = null)
    {
        LoginServer.Execute("Offers/Purchase",
            new PurchaseOfferRequest
            {
                Id = offer.DbOffer._id
            },
            response => OnOfferPurchased(offer, response, onSuccess));
    }

    static void OnOfferPurchased(Offer offer, PlayerResponse response, Action onSuccess = null)
    {
        // onSuccess runs only when the server returns a response.
        if (response != null) { onSuccess?.Invoke(); }
    }
}
