using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brimedor.CSV;
using Brimedor.CSV.CSVLoaders;
using UnityEditor;

namespace Player
{
	/// <summary>The editor's part in a spreadsheet import, which the editor is not here to play.</summary>
	public static class EditorImport
	{
		/// <summary>
		/// Loads the rules (the import waits for them), runs the [InitializeOnLoad] classes, hands the files
		/// (under Application.dataPath) to the post-processors as imported assets and pumps the editor update
		/// until CSVManager has emptied its queue. True when CSVManager reported each file's sheet loaded.
		/// </summary>
		public static bool ImportCsv(string[] files)
		{
			Rules.LoadAllRules();
			Type[] types = typeof(CSVManager).Assembly.GetTypes();
			foreach (Type type in types)
				if (type.IsDefined(typeof(InitializeOnLoadAttribute), false))
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			object[] assets = { Array.ConvertAll(files, UnityEditorPath.FileToAssetPath), new string[0], new string[0], new string[0] };
			foreach (Type type in types)
				if (type.IsSubclassOf(typeof(AssetPostprocessor)))
					type.GetMethod("OnPostprocessAllAssets", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, assets);
			bool emptied = false;
			var loaded = new List<string>();
			CSVManager.Instance.CSVLoaded += (type, args) =>
			{
				if (args.Result != CSVLoadEventArgs.LoadState.Failed)
					loaded.Add(type);
			};
			CSVManager.Instance.EveryCSVLoaded += () => emptied = true;
			for (int update = 0; !emptied && update < 100; update++)
				EditorApplication.update();
			return Array.TrueForAll(files, file => loaded.Contains(Path.GetFileNameWithoutExtension(file)));
		}
	}
}
