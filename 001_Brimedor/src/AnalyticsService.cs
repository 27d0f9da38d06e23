/*
 * Static front door for analytics: every call fans out the same user data, event or purchase to
 * the Flurry, Unity Analytics and Facebook wrappers, in that order. Flurry receives parameter
 * values already turned into strings, while the other two get the raw objects. The currency
 * helpers also log a named event and then bump a Google Play Games event counter named from the
 * formatted currency. Any exception from that counter call is caught and reported through
 * Log.Error rather than escaping.
 */
using System;
using TrollsModel.Rules;
using UnityEngine;
using Brimedor.Analytic;

public static class AnalyticsService
{
    public const string ShopRevenueId = "YOUR_SHOP_REVENUE_EVENT_TOKEN";

    public enum SocialNetworks { PlayGames }

    public static void UpdateUser(string id, int age = 0, string gender = null)
    {
        FlurryService.UpdateUser(id, age, gender);
        UnityAnalyticsService.UpdateUser(id, age, gender);
        FacebookAnalyticsService.UpdateUser(id, age, gender);
    }

    public static void SetAge(int age)
    {
        // SetAge and SetGender also echo the value to the debug analytics panel before forwarding
        // it; UpdateUser and LogEvent do not.
        Brimedor.Debug.DebugAnalyticsPanel.Add("Age: " + age);
        FlurryService.SetAge(age);
        UnityAnalyticsService.SetAge(age);
        FacebookAnalyticsService.SetAge(age);
    }

    public static void SetGender(string gender)
    {
		Brimedor.Debug.DebugAnalyticsPanel.Add("Gender: " + gender);
		FlurryService.SetGender(gender);
        UnityAnalyticsService.SetGender(gender);
        FacebookAnalyticsService.SetGender(gender);
    }

    public static void LogEvent(string eventName)
    {
        FlurryService.LogEvent(eventName);
        UnityAnalyticsService.LogEvent(eventName);
        FacebookAnalyticsService.LogEvent(eventName);
    }

    public static void LogEvent(string eventName, string p0, object v0)
    {
        // Each value is turned into a string with ToString before any service is called. A null
        // value therefore throws NullReferenceException here, and none of the three services
        // records the event. The wider overloads follow the same pattern with up to six name/value
        // pairs.
        FlurryService.LogEvent(eventName, p0, v0.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0);
    }

    public static void LogEvent(string eventName, string p0, object v0, string p1, object v1)
    {
        FlurryService.LogEvent(eventName, p0, v0.ToString(), p1, v1.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0, p1, v1);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0, p1, v1);
    }

    public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2)
    {
        FlurryService.LogEvent(eventName, p0, v0.ToString(), p1, v1.ToString(), p2, v2.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2);
    }

    public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3)
    {
        FlurryService.LogEvent(eventName, p0, v0.ToString(), p1, v1.ToString(), p2, v2.ToString(), p3, v3.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3);
    }

    public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4)
    {
        FlurryService.LogEvent(eventName, p0, v0.ToString(), p1, v1.ToString(), p2, v2.ToString(), p3, v3.ToString(), p4, v4.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3, p4, v4);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3, p4, v4);
    }

    public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4, string p5, object v5)
    {
        FlurryService.LogEvent(eventName, p0, v0.ToString(), p1, v1.ToString(), p2, v2.ToString(), p3, v3.ToString(), p4, v4.ToString(), p5, v5.ToString());
        UnityAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3, p4, v4, p5, v5);
        FacebookAnalyticsService.LogEvent(eventName, p0, v0, p1, v1, p2, v2, p3, v3, p4, v4, p5, v5);
    }

    public static void LogCurrencyPurchased(Currency currency, long amount)
    {
        var currencyString = CurrencyValue.Format(currency);
        // The amount goes to the three services as the original long; only the Play Games counter
        // below takes an int.
        LogEvent("CurrencyPurchased", "Currency", currencyString, "Amount", amount);

        // The check only reports a non-positive amount and the code has no early return, so the
        // counter is still incremented with that value. The (int) cast keeps only the low 32 bits,
        // so amounts above int.MaxValue wrap in the default unchecked context.
        Log.ErrorIf("Currency", amount <= 0, ErrorCode.INVALID, currencyString + " amount cant be " + amount + ". It needs to be higher than zero");
        try
        {
            Prime31.PlayGameServices.incrementEvent(currencyString + "Purchased", (int)amount);
        }
        catch (System.Exception e)
        {
            Log.Error("Analytics", ErrorCode.GOOGLE, e.ToString());
        }
    }

    public static void LogCurrencySpent(Currency currency, long amount)
    {
        var currencyString = CurrencyValue.Format(currency);
        LogEvent("CurrencySpent", "Currency", currencyString, "Amount", amount);

        // A spent amount arrives as a positive number and is negated for the counter. Amount 50
        // gives intAmount -50, which passes the check below, while amount 0 or -50 gives 0 or 50
        // and logs the error.
        var intAmount = (int)(-amount);
        Log.ErrorIf("Currency", intAmount >= 0, ErrorCode.INVALID, currencyString + " amount cant be " + intAmount + ". It needs to be less than zero");
        try
        {
            Prime31.PlayGameServices.incrementEvent(currencyString + "Spent", intAmount);
        }
        catch (System.Exception e)
        {
            Log.Error("Analytics", ErrorCode.GOOGLE, e.ToString());
        }
    }

    public static void LogCurrencyGained(Currency currency, long amount)
    {
        var currencyString = CurrencyValue.Format(currency);
        LogEvent("CurrencyGained", "Currency", currencyString, "Amount", amount);

        Log.ErrorIf("Currency", amount <= 0, ErrorCode.INVALID, currencyString + " amount cant be " + amount + ". It needs to be higher than zero");
        try
        {
            Prime31.PlayGameServices.incrementEvent(currencyString + "Gained", (int)amount);
        }
        catch (System.Exception e)
        {
            Log.Error("Analytics", ErrorCode.GOOGLE, e.ToString());
        } 
    }

    public static void LogTransaction(string storeSpecificId,
                                      decimal localizedPrice,
                                      string isoCurrencyCode,
                                      string receipt,
                                      string signature)
    {
        // Flurry gets only the id, price and currency code, and Unity Analytics also gets the
        // receipt and signature. Facebook gets the price converted from decimal to float, which
        // can lose precision.
        FlurryService.LogTransaction(storeSpecificId, localizedPrice, isoCurrencyCode);
        UnityAnalyticsService.LogTransaction(storeSpecificId, localizedPrice, isoCurrencyCode, receipt, signature);
        FacebookAnalyticsService.LogTransaction(storeSpecificId, (float)localizedPrice, isoCurrencyCode);
    }
}
