/*
 * Keeps the player's currency totals received from the server. Data is read by position, with
 * index i standing for currency id i + 1. The static constructor fills placeholders for Gold,
 * Supply, Gems and Tickets. The first UpdateCurrencies adopts the server list as is. Later calls
 * compare each entry with the previous one, log analytics for increases, raise CurrencyChanged
 * when an amount differs, then store the new entry. Remove only sends a spend request and leaves
 * local data to a later UpdateCurrencies. CurrencyValue pairs a type with an amount and adds
 * affordability, validity and display helpers.
 */
using System;
using System.Collections.Generic;
using TrollsModel;

public class Currencies : Singleton<Currencies>
{
    /// <summary>
    /// Both UpdateCurrencies and GetCurrency read index i as currency id i + 1, so list order must
    /// follow the currency enum values.
    /// </summary>
    private static List<ServerCurrency> Data;
    private static bool initialized;

    // received from server when currency changes
    public static Action<TrollsModel.Rules.Currency, int> CurrencyChanged;

    static Currencies()
    {
        Data = new List<ServerCurrency>();
        Data.Add(new ServerCurrency { _id = TrollsModel.Rules.Currency.Gold });
        Data.Add(new ServerCurrency { _id = TrollsModel.Rules.Currency.Supply });
        Data.Add(new ServerCurrency { _id = TrollsModel.Rules.Currency.Gems });
        Data.Add(new ServerCurrency { _id = TrollsModel.Rules.Currency.Tickets });
    }

    public static void UpdateCurrencies(List<ServerCurrency> response)
    {
        if (!initialized)
        {
            // The first response becomes the baseline without events or analytics, so existing
            // balances are not logged as gains.
            Data = response;
            if (Data.Count == 3) // hack for old players without gems/tickets in db
            {
                Data.Add(new ServerCurrency { _id = TrollsModel.Rules.Currency.Tickets });
            }
            initialized = true;
            return;
        }

        for (int i = 0; i < response.Count; i++)
        {
            ServerCurrency newCurrency = response[i];
            int newAmount = newCurrency.Amount;
            // Entries are matched by position, so every later response must have no more entries
            // than Data.
            ServerCurrency oldCurrency = Data[i];
            int oldAmount = oldCurrency.Amount;
            // Currency id comes from position: index 0 is id 1.
            TrollsModel.Rules.Currency currency = (TrollsModel.Rules.Currency)(i + 1);

            // Log
            if (newCurrency.Purchased > oldCurrency.Purchased)
            {
                // Only increases are logged, as the difference: Purchased 50 → 80 logs 30.
                AnalyticsService.LogCurrencyPurchased(currency, newCurrency.Purchased - oldCurrency.Purchased);
            }

            if (newCurrency.Spent > oldCurrency.Spent)
            {
                AnalyticsService.LogCurrencySpent(currency, newCurrency.Spent - oldCurrency.Spent);
            }

            if (newCurrency.Gained > oldCurrency.Gained)
            {
                AnalyticsService.LogCurrencyGained(currency, newCurrency.Gained - oldCurrency.Gained);                    
            }

            // Listeners get the new amount, not the change.
            if (newAmount != oldAmount && CurrencyChanged != null)
            {
                CurrencyChanged(currency, newAmount);
            }

            // Stored after the comparisons so the next update is compared against this one.
            Data[i] = newCurrency;
        }
    }

    public static int Get(TrollsModel.Rules.Currency currency)
    {
        ServerCurrency c = GetCurrency(currency);
        // None or an unknown id yields 0 instead of failing.
        return c != null ? c.Amount : 0;
    }

    private static ServerCurrency GetCurrency(TrollsModel.Rules.Currency currency)
    {
        // None or an unknown id has no entry.
        return currency > 0 && (int) currency <= Data.Count ? Data[(int) currency - 1] : null;
    }

    public static void Remove(TrollsModel.Rules.Currency currency, int amount)
    {
        // Zero amounts send no request.
        if (amount == 0) return;

        LoginServer.Execute("Currencies/Spend",
            new CurrencyRequest { Id = (int)currency, Amount = amount }, null);
    }

    /// <summary>
    /// Unlike Get, these readers use the entry directly, so None or an unknown id raises a
    /// NullReferenceException.
    /// </summary>
    public static long Gained(TrollsModel.Rules.Currency currency)
    {
        return GetCurrency(currency).Gained;
    }

    public static long Gathered(TrollsModel.Rules.Currency currency)
    {
        return GetCurrency(currency).Gathered;
    }

    public static long Purchased(TrollsModel.Rules.Currency currency)
    {
        return GetCurrency(currency).Purchased;
    }

    public static bool Has(TrollsModel.Rules.Currency currency, int amount)
    {
        return GetCurrency(currency).Amount >= amount;
    }

    public static bool Has(CurrencyValue currencyAmount)
    {
        return Has(currencyAmount.Type, currencyAmount.Value);
    }
}

public struct CurrencyValue
{
    /// <summary>
    /// None and SupplyEmpty are zero-amount values; IsValid is false for both.
    /// </summary>
    public static readonly CurrencyValue None = new CurrencyValue(TrollsModel.Rules.Currency.None, 0);
    public static readonly CurrencyValue SupplyEmpty = new CurrencyValue(TrollsModel.Rules.Currency.Supply, 0);

    public TrollsModel.Rules.Currency Type;
    public int Value;

    public CurrencyValue(TrollsModel.Rules.Currency type, int value)
    {
        Type = type;
        Value = value;
    }

    public bool CanAfford()
    {
        // Compares with the locally stored amount: 0 always passes, and 120 passes when at least
        // 120 is held.
        return Value <= Currencies.Get(Type);
    }

    public bool IsValid()
    {
        return Type != TrollsModel.Rules.Currency.None && Value > 0;
    }

    public static string Format(TrollsModel.Rules.Currency currency, int count = 0)
    {
        // Any count other than 1 is plural, so 0 and the default count give "Gems" and "Tickets".
        bool plural = (count != 1);
        if(plural)
        switch (currency)
        {
            case TrollsModel.Rules.Currency.Gold:
                return "Gold";
            case TrollsModel.Rules.Currency.Supply:
                return "Supply";
            case TrollsModel.Rules.Currency.Gems:
                return "Gems";
            case TrollsModel.Rules.Currency.Tickets:
                return "Tickets";
            default:
                return "None";
        }
        else
            switch (currency)
        {
            case TrollsModel.Rules.Currency.Gold:
                return "Gold";
            case TrollsModel.Rules.Currency.Supply:
                return "Supply";
            case TrollsModel.Rules.Currency.Gems:
                return "Gem";
            case TrollsModel.Rules.Currency.Tickets:
                return "Ticket";
            default:
                return "None";
        }
    }

    public string FormattedType()
    {
        return Format(Type,Value);
    }

    /// <summary>
    /// Only Gold, Supply and Gems have uppercase names; any other type, Tickets included, gives
    /// "NONE".
    /// </summary>
    public string ToUpper()
    {
        switch (Type)
        {
            case TrollsModel.Rules.Currency.Gold:
                return "GOLD";
            case TrollsModel.Rules.Currency.Supply:
                return "SUPPLY";
            case TrollsModel.Rules.Currency.Gems:
                return "GEMS";
            default:
                return "NONE";
        }
    }

    public override string ToString()
    {
        // Example: 1 Gems gives "1 Gem" and 5 Gems gives "5 Gems".
        return Value + " " + FormattedType();
    }
}
