/*
 * Lazily created singleton that maps each rule file type to its post-process loader, holds a
 * string-keyed cache of loaders and an ignore list, and forwards rule file change notifications to
 * subscribers of RuleFileChanged.
 */
using System;
using System.Collections.Generic;

namespace Brimedor.CSV.CSVLoaders.PostProcess
{
	public class GameRulesPostProcessorManager
	{
		public Action<RuleFileType, UnityEditorPath> RuleFileChanged;

		private static GameRulesPostProcessorManager _instance;

		private Dictionary<string, BaseCSVPostProcessLoader> _cachedLoads;
		private Dictionary<RuleFileType, BaseCSVPostProcessLoader> _loaders;
		private List<string> _ignoreList;

		public static GameRulesPostProcessorManager Instance
		{
			get
			{
				if (_instance == null)
				{ // Singleton loader
					_instance = new GameRulesPostProcessorManager();
					_instance.Init();
				}
				return _instance;
			}
		}

		public void RaiseRuleFileTypeChanged(RuleFileType type, UnityEditorPath asset)
		{
			// Invoking a delegate with no subscribers would throw, hence the null check.
			if (RuleFileChanged != null)
			{
				RuleFileChanged(type, asset);
			}
		}

		private void Init()
		{
			_ignoreList = new List<string>();
			// Enum loaders for post processed files
			_loaders = new Dictionary<RuleFileType, BaseCSVPostProcessLoader>();
			_loaders.Add(RuleFileType.CSV, new CSVPostProcessLoader());
			_loaders.Add(RuleFileType.PartialTemplate, new CSVPartialTemplateLoader());
			_loaders.Add(RuleFileType.Template, new CSVTemplateLoader());
			// Initialise other variables //
			_cachedLoads = new Dictionary<string, BaseCSVPostProcessLoader>();
		}

		public Dictionary<string, BaseCSVPostProcessLoader> CachedLoads
		{
			get
			{
				return _cachedLoads;
			}
		}

		public BaseCSVPostProcessLoader GetLoader(RuleFileType ruleFileType)
		{
			// Only CSV, PartialTemplate and Template are registered; any other type makes the
			// indexer throw KeyNotFoundException.
			return _loaders[ruleFileType];
		}

		public List<string> IgnoreList
		{
			get
			{
				if (_ignoreList == null)
				{ // Checks to see if it has been initialised
					// Init also rebuilds the loader and cache dictionaries, and this branch runs
					// only on an instance that never went through the Instance getter.
					Init();
				}
				return _ignoreList;
			}
		}
	}
}
