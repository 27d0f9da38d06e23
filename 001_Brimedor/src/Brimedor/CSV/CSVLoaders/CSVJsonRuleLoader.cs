/*
 * Fills one named rule from a CSV table through a JSON template. The table's entry is read from
 * the rule's template file, filled with the table's values, converted to the rule type and stored
 * in the matching rules collection under the table name.
 */
using System.Collections;
using System.IO;
using Brimedor.CSV.CSVLoaders.PostProcess;
using Newtonsoft.Json.Linq;
using TrollsModel.Rules;

namespace Brimedor.CSV.CSVLoaders
{
    public class CSVJsonRuleLoader : CSVGenericLoader
    {
		public CSVJsonRuleLoader() : base()
		{
			
		}

		protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
		{
			// Troll and Viking sheets fill one rule file: "TrollUnitRules" gives "UnitRules". The
			// template entry named after the table is filled from it and replaces that rule.
			string ruleName = CSVUtilities.RemoveRuleIgnorePrefixes(name);
			string templatePath = CSVUtilities.GetJSONRuleTemplateFilePath(ruleName);
			JObject template = File.Exists(templatePath) ? JObject.Parse(File.ReadAllText(templatePath)) : null;
			// A missing file or entry is logged but reported as LoadedToCSV, not Failed, so the
			// generic loader goes on to later tables.
			if (template == null || template[table.Name] == null)
			{
				Log.Error("CSV", ErrorCode.MissingData, "No template entry '" + table.Name + "' in: " + templatePath);
				return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedToCSV);
			}

			var ruleFile = new JObject();
			CSVPartialTemplateLoader.InsertTemplateEntry(template, ruleFile, table, table.Name);
			var rules = (IDictionary)CSVUtilities.GetRules(ruleName);
			// The target type is the first generic argument of the rules collection's type. Name
			// is then set to the table name, the same key the rule is stored under.
			var rule = (INamedRule)ruleFile[table.Name].ToObject(rules.GetType().GetGenericArguments()[0]);
			rule.Name = table.Name;
			rules[table.Name] = rule;
			return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedIntoRules, ruleName);
		}

		private enum InsertionResult
		{
			Failed,
			Inserted,
			NoEntry
        }
	}
}
