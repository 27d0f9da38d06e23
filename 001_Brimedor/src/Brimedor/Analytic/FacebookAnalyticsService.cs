/*
 * Facebook Analytics wrapper behind AnalyticsService. The public LogEvent overloads pack their
 * name/value pairs into a new dictionary and hand it to one private LogEvent. That method sends an
 * app event only when the Facebook SDK reports it is initialized and otherwise drops it without
 * error. Purchases go straight to FB.LogPurchase with the store id under a ContentID key.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Brimedor;

namespace Brimedor.Analytic
{
    public class FacebookAnalyticsService : ServiceSingleton<FacebookAnalyticsService>
    {
        /// <summary>
        /// Reused for every event without parameters instead of allocating a new empty map per
        /// call.
        /// </summary>
        private static readonly Dictionary<string, object> Empty = new Dictionary<string, object>();

        protected override void InitializeService()
        {
        }

        public static void UpdateUser(string id, int age, string gender)
        {
        }

        private static void SetUserId(string id)
        {
        }

        public static void SetGender(string gender)
        {
        }

        public static void SetAge(int age)
        {
        }

        public static void LogEvent(string eventName)
        {
            LogEvent(eventName, Empty);
        }

        public static void LogEvent(string eventName, string p0, object v0)
        {
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 } });
        }

        public static void LogEvent(string eventName, string p0, object v0, string p1, object v1)
        {
            // The collection initializer calls Dictionary.Add before anything is sent. A repeated
            // parameter name, such as p0 equal to p1, throws ArgumentException, and a null name
            // throws ArgumentNullException.
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 }, { p1, v1 } });
        }

        public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2)
        {
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 }, { p1, v1 }, { p2, v2 } });
        }

        public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3)
        {
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 }, { p1, v1 }, { p2, v2 }, { p3, v3 } });
        }

        public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4)
        {
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 }, { p1, v1 }, { p2, v2 }, { p3, v3 }, { p4, v4 } });
        }

        public static void LogEvent(string eventName, string p0, object v0, string p1, object v1, string p2, object v2, string p3, object v3, string p4, object v4, string p5, object v5)
        {
            LogEvent(eventName, new Dictionary<string, object>() { { p0, v0 }, { p1, v1 }, { p2, v2 }, { p3, v3 }, { p4, v4 }, { p5, v5 } });
        }

        private static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            // Events fired before the SDK is initialized are lost; nothing queues them for later.
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName, null, parameters);
            }
        }

        public static void LogTransaction(string storeSpecificId, float localizedPrice, string isoCurrencyCode)
        {
            // The price arrives as float from AnalyticsService, and the store-specific id is
            // attached as the only extra parameter.
            Facebook.Unity.FB.LogPurchase(localizedPrice, isoCurrencyCode, new Dictionary<string, object>()
            {
                { "ContentID", storeSpecificId }
            });
        }
    }
}
