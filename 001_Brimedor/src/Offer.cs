/*
 * Wraps a server offer record together with its local shop rule. It exposes the rule's
 * localization keys and sort order, plus price, product and content data from the record. When no
 * rule matches the offer name, the keys return empty strings and the sort order is 0. The setters
 * required by the interfaces discard their values.
 */
using System.Collections.Generic;
using TrollsModel.ShopRules;

public class Offer : TrollsModel.Rules.ISortOrder, TrollsModel.Rules.ILocalizedName,
    TrollsModel.Rules.ILocalizedDesc
{
    public Offer(DbOffer dbOffer) : this(dbOffer.Name) { DbOffer = dbOffer; }
    public List<string> UpgradeNames = new List<string>();

    public Offer(string offerName)
    {
        Rule = Rules.Offers.TryGetValue(offerName);
    }

    public string Name => DbOffer.Name;
    public DbOffer DbOffer { get; private set; }
    public string NameLocalizationKey {
        get { return Rule != null ? Rule.NameLocalizationKey : string.Empty; }
        set { }
    }

    public string DescLocalizationKey {
        get { return Rule != null ? Rule.DescLocalizationKey : string.Empty; }
        set { }
    }

    public string GuideLocationKey {
        get { return Rule != null ? Rule.GuideLocalizationKey : string.Empty; }
        set { }
    }

    public int SortOrder {
        get { return Rule != null ? Rule.SortOrder : 0; }
        set { }
    }

    public OfferRule Rule { get; private set; }

    public string ProductId => DbOffer.ProductId;
    /// <summary>
    /// Builds the currency price from the record's currency and amount.
    /// </summary>
    public CurrencyValue Price => new CurrencyValue(DbOffer.Currency, DbOffer.Amount);
    /// <summary>
    /// Looks up the store's price string for this offer's product id.
    /// </summary>
    public string RealMoneyPrice => Singleton<RealMoneyStore>.Instance.Cost(ProductId);
    public bool Available { get; set; }

    public bool Premium => DbOffer.Premium;

    public DbOfferContent Content => DbOffer.Content;

    /// <summary>
    /// An offer counts as special when its content grants daily gems.
    /// </summary>
    public bool Special => Content != null && Content.DailyGemsAmount > 0;
}
