// Stand-in for Unity's engine: Unity Analytics, Crash Reporting and Assertions. Analytics and crash reports are accepted and dropped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum Gender { Male = 0, Female = 1, Unknown = 2 }
	public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

	public static class Analytics
	{
		public static AnalyticsResult SetUserId(string userId) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }
		/// <summary>
		/// Always Ok here, even with too many parameters, where Unity answers TooManyItems.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
	}
}

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string cloudProjectId, string appVersion = "", string userId = "") { }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
	}
}
