/*
 * Loads spreadsheet CSV files into row and column dictionaries and routes them to per-spreadsheet
 * loaders. File change notifications queue paths through RaiseWatcherChanged. Update, called on
 * the main thread, drains that queue once Rules are loaded, runs the matching loader, and writes
 * each rule file it reports as a dependency in Proto format. It then raises CSVLoaded for each
 * file and EveryCSVLoaded once per drain. The LoadCSV overloads share one parser that turns bytes
 * into a SortedDictionary keyed by row, then column.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Brimedor.CSV.CSVLoaders;
using Brimedor.Storage;

namespace Brimedor.CSV
{
	public class CSVManager
	{
		/// <summary>
		/// Splits CSV fields, and the template loader also uses it to split multi-source lists.
		/// </summary>
		public const char Separator = ',';
		public const string CSVGitIgnoreFolder = "CSVs/";
		/// <summary>
		/// A line whose first field starts with this is treated as a comment and skipped.
		/// </summary>
		public const string ExclusionChars = "#";
		public const int CSVLoadMSIncrement = 0;
		public const int CSVMinAmountForLoadingBar = 3;
		public delegate void OnCSVLoaded(string type, CSVLoadEventArgs args);
		public delegate void OnEveryCSVLoaded();

		private Dictionary<string, ICSVLoader> _loaders;
		private ICSVLoader _defaultLoaderWithParamAssignment;
		/// <summary>
		/// Holds full paths without duplicates; it is created in the static constructor rather than
		/// in Init.
		/// </summary>
		private Queue<string> _mainThreadFileSystemTasks;
		private bool _isInitialised;
		private string[] _spreadsheetNames = new string[0];
		private readonly float _msToEditorUpdate;
		private float _framesUntilNextLoad;

		public event OnCSVLoaded CSVLoaded;
		public event OnEveryCSVLoaded EveryCSVLoaded;

		/// <summary>
		/// Both must hold: Init sets the flag but keeps rebuilding the loaders until Rules report
		/// loaded.
		/// </summary>
		public bool IsInitialised()
		{
			return Rules.IsLoaded && _isInitialised;
		}

		private static CSVManager _instance;
		public static CSVManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CSVManager();
					_instance.Init();
				}
				return _instance;
			}
		}

		static CSVManager()
		{
			// The static constructor already sets _instance, so the Instance getter's null branch
			// does not run; Init is called here instead, and again from Update until Rules load.
			_instance = new CSVManager();
			// The queue is made here, not in Init, so rebuilding the loaders never drops pending
			// paths.
			_instance._mainThreadFileSystemTasks = new Queue<string>();
			_instance.Init();
		}

		private void Init()
		{
			if (IsInitialised())
			{ // Prevent reinitialisation
				return;
			}

			_loaders = new Dictionary<string, ICSVLoader>();
			_defaultLoaderWithParamAssignment = new CSVJsonRuleLoader();

			// Every SpreadsheetType name starts on the one shared CSVJsonRuleLoader instance; the
			// three types below get their own loaders.
			_spreadsheetNames = Enum.GetNames(typeof(SpreadsheetType));
			foreach (string spreadSheetName in _spreadsheetNames)
			{
				_loaders.Add(spreadSheetName, _defaultLoaderWithParamAssignment);
			}

			_loaders[SpreadsheetType.PowerCurveRules.ToString()] = new CSVPowerCurveLoader();
			_loaders[SpreadsheetType.CampaignRules.ToString()] = new CSVCampaignRuleLoader();
			_loaders[SpreadsheetType.UpgradeRules.ToString()] = new CSVUpgradeLoader();

			_isInitialised = true;

			_framesUntilNextLoad = _msToEditorUpdate;
		}

		private ICSVLoader GetLoaderOrDefault(string ruleFile)
		{
			ICSVLoader loader;
			// Falls back to the shared default instead of throwing for a name outside
			// SpreadsheetType.
			if(_loaders.TryGetValue(ruleFile, out loader))
			{
				return loader;
			}
			return _defaultLoaderWithParamAssignment;
		}

		public void RaiseWatcherChanged(string fullPath)
		{
			// Contains scans the queue, so a path already waiting is not added twice; once it is
			// dequeued, it can be queued again.
			if (!_mainThreadFileSystemTasks.Contains(fullPath))
			{
				_mainThreadFileSystemTasks.Enqueue(fullPath);
			}
		}

		/// <summary>
		/// Main-thread pump: once Rules are loaded, imports every queued spreadsheet (named after its
		/// SpreadsheetType) and saves the rule files its loader changed.
		/// </summary>
		public void Update()
		{
			// Called every time so the loaders are rebuilt until Rules become loaded, after which
			// Init returns at once.
			Init();
			if (!IsInitialised() || _mainThreadFileSystemTasks.Count == 0)
			{
				return;
			}

			IDataSerializer serializer = DataSerializationManager.Instance.GetSerializer(StorageFormat.Proto);
			// The count is rechecked each pass, so paths queued by a CSVLoaded handler during this
			// call are processed in the same call.
			while (_mainThreadFileSystemTasks.Count > 0)
			{
				// The loader key is the bare file name, e.g. a path ending in UpgradeRules.csv
				// gives UpgradeRules.
				string csvType = Path.GetFileNameWithoutExtension(_mainThreadFileSystemTasks.Dequeue());
				CSVLoadEventArgs args = OnCSVDownloadedInternal(csvType);
				if (args.Result != CSVLoadEventArgs.LoadState.Failed)
				{
					foreach (string ruleFile in args.RuleDependencies)
					{
						// Each dependency is written to BinaryRuleFolderFilepath followed by the
						// rule file name.
						serializer.Seralize(CSVUtilities.GetRules(ruleFile), PathType.Filepath, RuleLoaderPaths.BinaryRuleFolderFilepath + ruleFile);
					}
				}
				if (CSVLoaded != null)
				{
					CSVLoaded(csvType, args);
				}
			}

			if (EveryCSVLoaded != null)
			{
				EveryCSVLoaded();
			}
		}

		private CSVLoadEventArgs OnCSVDownloadedInternal(string csvType)
		{
			SortedDictionary<int, SortedDictionary<int, string>> csvDict;

			// Stays NullArgs when the file is not found or when parsing fails.
			CSVLoadEventArgs eventArgs = CSVLoadEventArgs.NullArgs;

			try
			{
				if (LoadCSV(csvType, out csvDict))
				{
					// The indexer is used here rather than GetLoaderOrDefault, so a name not in
					// SpreadsheetType throws KeyNotFoundException, which the catch below logs.
					eventArgs = _loaders[csvType].OnCSVLoad(csvDict, csvType);
				}
			}
			catch (Exception ex)
			{
				Log.Error("CSV", ErrorCode.CSV, "Invalid CSV format:" + ex.Message + "\n---- Inner Exception ----\n" + ex.StackTrace, null);
			}

			return eventArgs;
		}

		public ICSVTable GetCSV(SpreadsheetType spreadsheet)
		{
			return GetCSV(spreadsheet.ToString());
		}

		public ICSVTable GetCSV(string file)
		{
			SortedDictionary<int, SortedDictionary<int, string>> csvDict;

			if (!LoadCSV(file, out csvDict))
			{
				Log.Error("CSV", ErrorCode.CSV, "Failed to load CSV for: " + file, null);
				return CSVTable.Null;
			}

			// Parse CSV raw dictionary to an organised strongly typed dictionary
			CSVObject csvObject = new CSVObject(file, 0, 0);

			return csvObject.Parse(csvDict);
		}

		public bool LoadCSV(string file, out SortedDictionary<int, SortedDictionary<int, string>> csvDict)
		{
			// The out dictionary is always assigned, so callers get an empty one when the file is
			// not found.
			csvDict = new SortedDictionary<int, SortedDictionary<int, string>>();
			string path = CSVUtilities.FindCSV(file);
			if (string.IsNullOrEmpty(path))
			{
				Log.Error("CSV", ErrorCode.CSV, "No spreadsheet named '" + file + "' under " + CSVRuleConfig.CSVRootFolder, null);
				return false;
			}
			// The whole file is read into memory before parsing.
			return LoadCSV(File.ReadAllBytes(path), csvDict);
		}


		private static byte[] GetBytes(string str)
		{
			// Each char is copied as its two raw UTF-16 bytes in machine byte order, so a
			// three-character string yields six bytes.
			var bytes = new byte[str.Length * sizeof(char)];
			Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		public bool LoadCSV(SpreadsheetType type, out SortedDictionary<int, SortedDictionary<int, string>> csvDict)
		{
			return LoadCSV(type.ToString(), out csvDict);
		}

		public bool LoadCSV(UnityEngine.TextAsset asset, out SortedDictionary<int, SortedDictionary<int, string>> csvDict)
		{
			csvDict = new SortedDictionary<int, SortedDictionary<int, string>>();
			// A null asset returns false along with the empty dictionary.
			return asset != null && LoadCSV(asset.bytes, csvDict);
		}

		public bool LoadCSV(byte[] bytes, SortedDictionary<int, SortedDictionary<int, string>> csvDict)
		{
			if (csvDict == null)
			{
				csvDict = new SortedDictionary<int, SortedDictionary<int, string>>();
			}
			if (bytes == null)
			{
				return false;
			}			

			ByteReader reader = new ByteReader(bytes);

			List<string> values = reader.ReadCSV(Separator);

			// Get Columns
			if (values.Count < 1)
			{
				// This return comes before Clear, so a dictionary passed in keeps its contents
				// when the first read yields no fields.
				return false;
			}
			csvDict.Clear();
			int row = 0;
			// ReadCSV returning null marks the end of the data.
			while (values != null)
			{
				// Lines whose first field starts with "#" are skipped and do not advance row.
				if (!values[0].StartsWith(ExclusionChars))
				{
					if (!AddCSV(values, row, csvDict))
					{
						return false;
					}
					// row advances even when AddCSV removed an all-empty line, so keys can have
					// gaps, e.g. 0 and 2.
					++row;
				}

				values = reader.ReadCSV(Separator);
			}
			return true;
		}


		private bool AddCSV(List<string> values, int row, SortedDictionary<int, SortedDictionary<int, string>> csvDict, bool removeEmptyRows = true)
		{
			// An empty field list makes the caller fail the whole load.
			if (values.Count < 1)
			{
				return false;
			}

			// Set Row Values
			try
			{
				// Add throws on an existing row; that is caught and reported as a failed load.
				csvDict.Add(row, new SortedDictionary<int, string>());
				bool hasEmpty = true;
				for (int column = 0; column < values.Count; ++column)
				{
					csvDict[row].Add(column, values[column]);
					if (!string.IsNullOrEmpty(values[column]))
					{
						hasEmpty = false;
					}
				}
				// hasEmpty stays true only when every field is null or empty, e.g. ["", ""] is
				// dropped while ["a", ""] is kept with both columns.
				if (removeEmptyRows && hasEmpty)
				{
					csvDict.Remove(row);
				}
			}
			catch (Exception ex)
			{
				Log.Error("CSV", ErrorCode.CSV, "Unable to form CSV dictionary.\n" + ex.Message, null);
				return false;
			}
			return true;
		}
	}
}
