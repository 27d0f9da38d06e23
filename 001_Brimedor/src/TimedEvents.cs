/*
 * Selects timed event rules from Rules by the current clock and by the ages of the player's
 * account and last premium purchase, both taken from GameProgress data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;

public class TimedEvents : Singleton<TimedEvents>
{
	public static IEnumerable<TimedEventRule> AllTimedEvents { get { return Rules.TimedEvents.Values; } }
	public static IEnumerable<TimedEventRule> AllAvailableNow { get { return Rules.TimedEvents.Values.Where(Available); } }

	private static bool Available(TimedEventRule rule)
	{
		if (!rule.AvailableAt(Clock.UtcNow))
			return false;
		
		// Whole days are compared: a rule value of 7 keeps the event for a 7-day-old account (7 <
		// 7 is false) and drops it at 8 days.
		if (rule.DaysSinceAccountCreation < AccountAge.Days)
			return false;
		
		if (rule.DaysSinceLastPremiumPurchase < PremiumPurchasedAge.Days)
			return false;

		return true;
	}

	/// <summary>
	/// Checks only the rule's time window, not the account and purchase age limits that
	/// AllAvailableNow also applies.
	/// </summary>
	public static bool IsAvailableNow(string timedEventName)
	{
		var rule = Get(timedEventName);
		return rule != null && rule.AvailableAt(Clock.UtcNow);
	}

	static TimedEventRule Get(string timedEventName)
	{
		return Rules.TimedEvents.TryGetValue(timedEventName);
	}
	
	public static TimeSpan AccountAge
	{
		get { return Clock.UtcNow - Singleton<GameProgress>.Instance.Data.UtcCreatedTime; }
	}
	
	public static TimeSpan PremiumPurchasedAge 
	{
		get { return Clock.UtcNow - Singleton<GameProgress>.Instance.Data.UtcLastPremiumPurchaseTime; }
	}
}
