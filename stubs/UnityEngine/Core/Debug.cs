// Stand-in for Unity's engine: Debug, printing to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		/// <summary>
		/// The context object is ignored; Unity uses it to link the message to that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}
