using System;

namespace Brimedor
{
	/// <summary>
	/// The version of this build (the game assembly's version). It is valid while it meets the
	/// version the server requires at login.
	/// </summary>
	public class ClientVersion : Singleton<ClientVersion>
	{
		public static Version Current
		{
			get { return typeof(ClientVersion).Assembly.GetName().Version; }
		}

		public static string CurrentString
		{
			get { return Current.ToString(3); }
		}

		public static string CurrentVerbose
		{
			get { return Current + " " + LoginServer.DevicePlatform; }
		}

		public static bool IsValid
		{
			get { return LoginServer.RequiredVersion == null || Current >= LoginServer.RequiredVersion; }
		}
	}
}
