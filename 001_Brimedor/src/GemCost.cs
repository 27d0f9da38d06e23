/*
 * Converts time and gold amounts into gem prices by piecewise linear interpolation between tiers
 * from the rules settings, time using minute, hour, day and week anchors and gold a list of price
 * limits. All arithmetic is integer, so results are truncated.
 */
using TrollsModel.Rules;
using UnityEngine;


public static class GemCost {
	private const int SecondsPerMinute = 60;
	private const int SecondsPerHour = 3600;
	private const int SecondsPerDay = 86400;
	private const int SecondsPerWeek = 604800;

	private static int GemsPerMinute => Rules.Settings.TimeConversion.GemsPerMinute;
	private static int GemsPerHour => Rules.Settings.TimeConversion.GemsPerHour;
	private static int GemsPerDay => Rules.Settings.TimeConversion.GemsPerDay;
	private static int GemsPerWeek => Rules.Settings.TimeConversion.GemsPerWeek;

	/// <summary>
	/// 3540, 82800 and 518400 are the widths in seconds of the minute-hour, hour-day and day-week
	/// bands. With GemsPerMinute 1 and GemsPerHour 20, 1830 s gives 19*1770/3540 + 1 = 9 + 1 = 10.
	/// Beyond a week the day-week slope continues.
	/// </summary>
	public static int SecondsToGems(int seconds) {
		if (seconds <= 0) { return 0; }
		if (seconds <= SecondsPerMinute) { return GemsPerMinute; }
		if (seconds <= SecondsPerHour) { return (GemsPerHour - GemsPerMinute) * (seconds - SecondsPerMinute) / 3540 + GemsPerMinute; }
		if (seconds <= SecondsPerDay) { return (GemsPerDay - GemsPerHour) * (seconds - SecondsPerHour) / 82800 + GemsPerHour; }
		return (GemsPerWeek - GemsPerDay) * (seconds - SecondsPerDay) / 518400 + GemsPerDay;
	}

	/// <summary>
	/// With limits (100,5) and (1000,50), 550 gold gives 45*450/900 + 5 = 22 + 5 = 27. The i ==
	/// Count-1 clause extends the last segment past the final limit. With a single limit, amounts
	/// above it return 0 because the loop never runs.
	/// </summary>
	public static int GoldToGems(int gold) {
		if (gold <= 0) { return 0; }

		var limits = Rules.Settings.GoldConversion.PriceLimits;
		if (gold <= limits[0].Limit) { return limits[0].Price; }
		for (int i = 1; i < limits.Count; i++) {
			PriceLimit lower = limits[i - 1];
			PriceLimit upper = limits[i];
			if ((gold > lower.Limit && gold <= upper.Limit) || i == (limits.Count - 1)) { return (upper.Price - lower.Price) * (gold - lower.Limit) / (upper.Limit - lower.Limit) + lower.Price; }
		}
		return 0;
	}
}
