/*
 * Sends user attributes and custom events to Unity Analytics. As in the Flurry service, each
 * LogEvent overload packs up to six name/value pairs into a dictionary and passes it to one
 * private overload that calls CustomEvent. Values here are objects, so numbers travel unconverted.
 * LogTransaction reuses the three-pair overload. UpdateUser filters its input before any setter is
 * called, and initialization does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Brimedor.Analytic
{
	public class UnityAnalyticsService : ServiceSingleton<UnityAnalyticsService>
	{
		/// <summary>
		/// One shared instance is passed for every parameterless event, so it must never be
		/// modified.
		/// </summary>
		private static readonly Dictionary<String, Object> Empty = new Dictionary<String, Object>();

		protected override void InitializeService()
		{
		}

		/// <summary>
		/// Unlike the Flurry version, any positive age is forwarded, with no upper bound.
		/// </summary>
		public static void UpdateUser(string id, int age, string gender)
		{
			if (!string.IsNullOrEmpty(id))
				SetUserId(id);
			if (age > 0)
				SetAge(age);
			if (!string.IsNullOrEmpty(gender))
				SetGender(gender);
		}

		private static void SetUserId(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				Log.WarnNullRef("Analytics", "id", Singleton<UnityAnalyticsService>.Instance);
			}
			else
			{
				UnityEngine.Analytics.Analytics.SetUserId(id);
			}
		}

		/// <summary>
		/// Only the exact, case-sensitive string "Female" maps to Female; any other non-empty text,
		/// "female" included, maps to Male. Null or empty maps to Unknown.
		/// </summary>
		public static void SetGender(string gender)
		{
			Gender value = Gender.Unknown;
			if (!string.IsNullOrEmpty(gender))
			{
				value = gender == "Female" ? Gender.Female : Gender.Male;
			}
			UnityEngine.Analytics.Analytics.SetUserGender(value);
		}

		/// <summary>
		/// The age becomes a birth year by subtracting it from today's date, so age 30 gives the
		/// current year minus 30, with no correction for birthdays later in the year.
		/// </summary>
		public static void SetAge(int age)
		{
			UnityEngine.Analytics.Analytics.SetUserBirthYear(DateTime.Today.AddYears(-age).Year);
		}

		public static void LogEvent(string eventName)
		{
			LogEvent(eventName, Empty);
		}

		/// <summary>
		/// Duplicate parameter names throw from the collection initializer's Add, as in the Flurry
		/// service.
		/// </summary>
		public static void LogEvent(string eventName, string p0, object v0)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 }
			});
		}

		public static void LogEvent(string eventName, string p0, object v0, string p1, object v1)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 },
				{ p1, v1 }
			});
		}

		public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 },
				{ p1, v1 },
				{ p2, v2 }
			});
		}

		public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 }
			});
		}

		public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 },
				{ p4, v4 }
			});
		}

		public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4, string p5, object v5)
		{
			LogEvent(eventName, new Dictionary<String, Object>
			{
				{ p0, v0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 },
				{ p4, v4 },
				{ p5, v5 }
			});
		}

		private static void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
		}

		/// <summary>
		/// Only the product id, amount and currency are sent; the receipt and signature arguments
		/// are not used.
		/// </summary>
		public static void LogTransaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			LogEvent("Transaction", "ProductId", productId, "Amount", amount, "Currency", currency);
		}
	}
}
