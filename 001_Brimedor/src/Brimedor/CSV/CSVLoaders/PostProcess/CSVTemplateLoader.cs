/*
 * Reads a JSON template rule file, collects the spreadsheets each template names in its "_source"
 * field, and queues them with the CSV manager for reimport. Load rebuilds both lists through
 * LoadInternal before ReloadReferenedFiles walks ReferencedFiles, so the queued paths always come
 * from the latest parse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimedor.CSV.CSVLoaders.PostProcess
{
	public class CSVTemplateLoader : BaseCSVPostProcessLoader
	{
		/// <summary>
		/// Paths built by AddReferenceFileUnderDirectory from each source name; replaced with a new
		/// list on every Load.
		/// </summary>
		public List<string> ReferencedFiles { get; private set; }

		/// <summary>
		/// Names of templates whose _source is missing, null or blank after trimming.
		/// </summary>
		public List<string> PureJSONEntries { get; private set; }

		public override void Load(UnityEditorPath path)
		{
			LoadInternal(path);
			ReloadReferenedFiles();
		}

		private void ReloadReferenedFiles()
		{
			CSVManager csv = CSVManager.Instance;
			for (int idx = 0; idx < ReferencedFiles.Count; idx++)
			{
				// A path is enqueued only if it is not already waiting; the import itself happens
				// later in CSVManager.Update.
				csv.RaiseWatcherChanged(ReferencedFiles[idx]);
			}
		}

		private void LoadInternal(UnityEditorPath path)
		{
			ReferencedFiles = new List<string>();
			PureJSONEntries = new List<string>();

			JObject json = GetJson(path.AssetPath, false);
			// Both lists were reset above, so an unparsable file leaves them empty and the reload
			// loop does nothing.
			if (json == null)
			{ // Cannot parse, abandon post process
				return;
			}

			string csvLocation = path.ApplicationPath + "/Assets/Rules/Spreadsheets/";
			foreach (var template in json)
			{
				string templateName = template.Key;
				JToken templateValue = template.Value;

				JToken csvSource = templateValue.SelectToken("_source");
				if (csvSource == null)
				{ // Abort template
					PureJSONEntries.Add(templateName);
					continue;
				}

				string csvSourceValue = csvSource.Value<string>();

				if (csvSourceValue == null)
				{ // Abort template
					PureJSONEntries.Add(templateName);
					continue;
				}

				csvSourceValue = csvSourceValue.Trim();

				if (string.IsNullOrEmpty(csvSourceValue))
				{ // Abort template
					PureJSONEntries.Add(templateName);
					continue;
				}
				
				if (!csvSourceValue.Contains(","))
				{ // Contains only one source
					AddReferenceFileUnderDirectory(ReferencedFiles, csvSourceValue, csvLocation, "csv");
				}
				else
				{ // Contains multi template sources
					// A value such as "Units, Items ,,Perks" splits into four parts; the third
					// trims to empty and is logged and skipped, and the other three are added.
					string[] sources = csvSourceValue.Split(CSVManager.Separator);

					string row = null;

					for (int curRow = 0; curRow < sources.Length; curRow++)
					{
						row = sources[curRow];

						string source = row.Trim();

						if (string.IsNullOrEmpty(source))
						{ // Line is empty continue, to the next row
							Log.Error("CSV", ErrorCode.CSV, "Could not reload values, 'one' of the sources was null for entry: "
								+ templateName + " in: " + path.AssetPath, null);
							continue;
						}

						AddReferenceFileUnderDirectory(ReferencedFiles, source, csvLocation, "csv");
					}
				}
			}

		}
	}
}
