/*
 * Forwards analytics sessions, custom events, errors and user attributes to the Flurry Android
 * plugin. A session starts when the service initializes and whenever the app resumes or regains
 * focus. It ends on pause, on focus loss and on shutdown, so a start or end can arrive twice in a
 * row from both Unity callbacks. The public LogEvent overloads pack up to six name/value pairs
 * into a dictionary and hand it to one private overload. LogTransaction and the LogError pair are
 * built on these same calls.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Analytic
{
	public class FlurryService : ServiceSingleton<FlurryService>
	{
		[SerializeField] private ApiKey iosApiKey;
		[SerializeField] private ApiKey googlePlayApiKey;
		[SerializeField] private ApiKey windowsPhoneApiKey;

		protected override void InitializeService()
		{
			StartSession();
		}

		/// <summary>
		/// The Google Play key is always used; the iOS and Windows Phone keys are serialized but
		/// never read here.
		/// </summary>
		private ApiKey ApiKey
		{
			get { return googlePlayApiKey; }
		}

		[UsedImplicitly]
		private void OnApplicationPause(bool paused)
		{
			if (paused)
				EndSession();
			else
				StartSession();
		}

		[UsedImplicitly]
		private void OnApplicationFocus(bool focused)
		{
			if (focused)
				StartSession();
			else
				EndSession();
		}

		/// <summary>
		/// The price goes through decimal.ToString(), so its text follows the current culture; 1.99
		/// may be sent as "1,99" on some devices.
		/// </summary>
		public static void LogTransaction(string storeSpecificId, decimal localizedPrice, string isoCurrencyCode)
		{
			LogEvent("Revenue", "id", storeSpecificId, "price", localizedPrice.ToString(), "currency", isoCurrencyCode);
		}

		public static void LogEvent(string eventName)
		{
			FlurryAndroid.logEvent(eventName);
		}

		/// <summary>
		/// The collection initializer calls Add, so passing the same parameter name twice throws
		/// ArgumentException before anything is logged.
		/// </summary>
		public static void LogEvent(string eventName, string p0, string value0)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 }
			});
		}

		public static void LogEvent(string eventName, string p0, string value0, string p1, string v1)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 },
				{ p1, v1 }
			});
		}

		public static void LogEvent(string eventName, string p0, string value0, string p1, string v1, string p2, string v2)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 },
				{ p1, v1 },
				{ p2, v2 }
			});
		}

		public static void LogEvent(string eventName, string p0, string value0, string p1, string v1, string p2, string v2, string p3, string v3)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 }
			});
		}

		public static void LogEvent(string eventName, string p0, string value0, string p1, string v1, string p2, string v2, string p3, string v3, string p4, string v4)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 },
				{ p4, v4 }
			});
		}

		public static void LogEvent(string eventName, string p0, string value0, string p1, string v1, string p2, string v2, string p3, string v3, string p4, string v4, string p5, string v5)
		{
			LogEvent(eventName, new Dictionary<String, String>
			{
				{ p0, value0 },
				{ p1, v1 },
				{ p2, v2 },
				{ p3, v3 },
				{ p4, v4 },
				{ p5, v5 }
			});
		}

		private static void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			FlurryAndroid.logEvent(eventName, parameters);
		}

		/// <summary>
		/// The exception's Message and StackTrace are sent as-is; an exception built but never
		/// thrown, as in the string overload below, has a null StackTrace.
		/// </summary>
		public static void LogError(string errorId, Exception exception)
		{
			FlurryAndroid.onError(errorId, exception.Message, exception.StackTrace);
		}

		public static void LogError(string errorId, string error)
		{
			LogError(errorId, new Exception(error));
		}

		private void LogOnErrorLogged(ErrorCode errorCode, string message)
		{
			LogError(errorCode.ToString(), message);
		}

		/// <summary>
		/// With a null key holder or an empty live key, an error is logged and no session is
		/// started. Each resume or focus event then repeats that error.
		/// </summary>
		private void StartSession()
		{
			if (ApiKey == null || String.IsNullOrEmpty(ApiKey.GetKey()))
				Log.Error("Analytics", ErrorCode.FlurryApiKeyMissing, "Flurry API key missing.", this);
			else
				FlurryAndroid.onStartSession(ApiKey.GetKey(), false, false);
		}

		public static void SetUserId(string userId)
		{
			FlurryAndroid.setUserID(userId);
		}

		/// <summary>
		/// Each attribute is sent only when present. An age is sent only if it lies between 13 and
		/// 100 inclusive: 30 is sent, while 12, 101 and 0 are dropped.
		/// </summary>
		public static void UpdateUser(string id, int age, string gender)
		{
			if (!string.IsNullOrEmpty(id))
				SetUserId(id);
			if (age > 0)
			{
				if (13 <= age && age <= 100)
					SetAge(age);
			}
			if (!string.IsNullOrEmpty(gender))
				SetGender(gender);
		}

		public static void SetAge(int age)
		{
			FlurryAndroid.setAge(age);
		}

		public static void SetGender(string gender)
		{
		}

		#region Life Cycle

		protected override void Shutdown()
		{
			EndSession();
		}

		/// <summary>
		/// Static so OnApplicationPause and OnApplicationFocus can share it with Shutdown; it needs
		/// no key.
		/// </summary>
		private static void EndSession()
		{
			FlurryAndroid.onEndSession();
		}
		#endregion
	}
}
