using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Errors and warnings through UnityEngine.Debug, each prefixed with its tag and code.
/// </summary>
public static class Log
{
	private static readonly HashSet<string> loggedIds = new HashSet<string>();

	/// <summary>
	/// When set, ErrorOnce reports every time, not only the first time per id.
	/// </summary>
	public static bool LogEverything;

	/// <summary>
	/// The first UnityEngine.Object in context is the Debug context; other values are appended
	/// to the message.
	/// </summary>
	public static void Error(string tag, ErrorCode code, string message, params object[] context)
	{
		Object unityContext = null;
		if (context != null)
		{
			foreach (object item in context)
			{
				if (item is Object)
				{
					unityContext = unityContext ?? (Object)item;
				}
				else if (item != null)
				{
					message += " (" + item + ")";
				}
			}
		}
		UnityEngine.Debug.LogError("[" + tag + "] " + code + ": " + message, unityContext);
	}

	public static void ErrorIf(string tag, bool condition, ErrorCode code, string message)
	{
		if (condition)
		{
			Error(tag, code, message);
		}
	}

	public static void ErrorOnce(string tag, string id, ErrorCode code, string message)
	{
		if (loggedIds.Add(id) || LogEverything)
		{
			Error(tag, code, message);
		}
	}

	public static void ErrorNullRef(string tag, string what, Object context = null)
	{
		UnityEngine.Debug.LogError("[" + tag + "] " + ErrorCode.NullReference + ": " + what + " is null", context);
	}

	public static void WarnNullRef(string tag, string what, Object context = null)
	{
		UnityEngine.Debug.LogWarning("[" + tag + "] " + what + " is null", context);
	}
}
