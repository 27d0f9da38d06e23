using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>The host's part: what Unity's player does before and around the game's scripts.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length > 0 && args[0] == "--make-rules")
			{
				EngineHost.DataPath = Boot.FindDataPath();
				RuleSources.ExportAll(Path.Combine(EngineHost.DataPath, "Rules", "JsonSource"), Path.Combine(EngineHost.DataPath, "Resources", "Rules"));
				Console.WriteLine("Player: rules made in " + Path.Combine(EngineHost.DataPath, "Resources", "Rules"));
				return 0;
			}
			if (args.Length > 0 && args[0] == "--import-csv")
				return ImportCsv(Boot.FindDataPath(), args[1..]);
			double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
			bool stop = false;
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop = true;
			};
			Console.WriteLine("Player: boot");
			GameServer.Server server = Boot.Start(Boot.FindDataPath(), Path.Combine(Path.GetTempPath(), "Brimedor"));
			Boot.Run(seconds, () => stop);
			server.Stop();
			Console.WriteLine("Player: stopped");
			return 0;
		}

		/// <summary>The --import-csv mode: imports the spreadsheets (files in dataPath's Rules/Spreadsheets) into its rule files.</summary>
		public static int ImportCsv(string dataPath, string[] files)
		{
			// The CSV code looks a sheet up by its name in the spreadsheet folder, so a file elsewhere would never be read.
			string spreadsheets = Path.Combine(dataPath, "Rules", "Spreadsheets");
			string outside = Array.Find(files, file => Path.GetRelativePath(spreadsheets, Path.GetFullPath(file)).StartsWith(".."));
			if (outside != null)
			{
				Console.Error.WriteLine("Player: " + outside + " is not in " + spreadsheets + ", the only folder the import reads");
				return 1;
			}
			// The editor's project folder is named Assets, which the import's paths rely on: a link gives the data folder that name.
			string project = Directory.CreateTempSubdirectory("Brimedor").FullName;
			EngineHost.DataPath = Directory.CreateSymbolicLink(Path.Combine(project, "Assets"), dataPath).FullName;
			bool imported;
			try
			{
				imported = EditorImport.ImportCsv(Array.ConvertAll(files, file => Path.Combine(EngineHost.DataPath, Path.GetRelativePath(dataPath, Path.GetFullPath(file)))));
			}
			finally
			{
				File.Delete(EngineHost.DataPath);
				Directory.Delete(project);
			}
			if (!imported)
			{
				Console.Error.WriteLine("Player: not every spreadsheet was imported (see the errors above)");
				return 1;
			}
			Console.WriteLine("Player: spreadsheets imported into " + Path.Combine(dataPath, "Resources", "Rules"));
			return 0;
		}
	}

	public static class Boot
	{
		/// <summary>The repo's 001_Brimedor, above the executable, the current directory or this source file.</summary>
		public static string FindDataPath()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceFolder() })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string path = Path.Combine(dir.FullName, "001_Brimedor");
					if (Directory.Exists(Path.Combine(path, "Resources")))
						return path;
				}
			throw new DirectoryNotFoundException("001_Brimedor/Resources not found above " + AppContext.BaseDirectory);
		}

		/// <summary>Starts the server stand-in and the game as the boot scene would; the caller runs the frames.</summary>
		public static GameServer.Server Start(string dataPath, string persistentDataPath)
		{
			EngineHost.DataPath = dataPath;
			EngineHost.PersistentDataPath = persistentDataPath;
			var server = new GameServer.Server();
			server.Start(FreePort());
			RestTools.BaseUrl = server.Url;
			AzureWebServiceClient.ResourceFolderUrl = server.AssetBundleUrl;
			EngineHost.RunInitializeOnLoadMethods(typeof(SceneRoot).Assembly);
			EngineHost.SceneLoadHook = scene => new GameObject(scene.name).AddComponent<SceneRoot>().Scene = "Assets/Scenes/" + scene.name + ".unity";
			Object.Instantiate(Resources.Load<GameObject>("Boot"));
			return server;
		}

		/// <summary>Runs frames at their own pace until the seconds have passed or stop says so.</summary>
		public static void Run(double seconds, Func<bool> stop)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (int frame = 1; !stop() && clock.Elapsed.TotalSeconds < seconds; frame++)
			{
				EngineHost.RunFrame();
				double ahead = frame * EngineHost.FrameTime - clock.Elapsed.TotalSeconds;
				if (ahead > 0)
					Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
		}

		static string SourceFolder([CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
