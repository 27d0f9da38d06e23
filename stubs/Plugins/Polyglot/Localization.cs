// Stand-in for Polyglot's Localization core: texts from the CSV table Resources/Localization (header KEY,<Language>...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Polyglot
{
	public class Localization
	{
		private static Localization instance;

		private readonly List<Language> languages = new List<Language>();
		private readonly Dictionary<string, List<string>> texts = new Dictionary<string, List<string>>();
		private readonly List<ILocalize> localizeEvents = new List<ILocalize>();
		private Language selectedLanguage;

		public static Localization Instance
		{
			get
			{
				if (instance == null) {
					instance = new Localization();
				}
				return instance;
			}
		}

		private Localization()
		{
			TextAsset table = Resources.Load<TextAsset>("Localization");
			if (table == null) {
				Debug.LogError("Localization table missing: Resources/Localization");
				return;
			}
			List<List<string>> rows = ParseCsv(table.text);
			for (int i = 1; i < rows[0].Count; ++i) {
				languages.Add((Language)System.Enum.Parse(typeof(Language), rows[0][i]));
			}
			for (int i = 1; i < rows.Count; ++i) {
				texts[rows[i][0]] = rows[i];
			}
			selectedLanguage = languages[0];
		}

		public Language SelectedLanguage
		{
			get
			{
				return selectedLanguage;
			}
			set
			{
				if (value != selectedLanguage && languages.Contains(value)) {
					selectedLanguage = value;
					InvokeOnLocalize();
				}
			}
		}

		public int SelectedLanguageIndex
		{
			get
			{
				return languages.IndexOf(selectedLanguage);
			}
		}

		public LanguageDirection SelectedLanguageDirection
		{
			get
			{
				// Fixed here, where Polyglot gives RightToLeft for languages such as Arabic and
				// Hebrew; neither English nor French is one of them.
				return LanguageDirection.LeftToRight;
			}
		}

		public List<string> EnglishLanguageNames
		{
			get
			{
				return languages.ConvertAll(language => language.ToString());
			}
		}

		public void SelectLanguage(int languageIndex)
		{
			if (languageIndex >= 0 && languageIndex < languages.Count) {
				SelectedLanguage = languages[languageIndex];
			}
		}

		/// <summary>
		/// Registers the listener and localizes it at once.
		/// </summary>
		public void AddOnLocalizeEvent(ILocalize localize)
		{
			if (!localizeEvents.Contains(localize)) {
				localizeEvents.Add(localize);
			}
			localize.OnLocalize();
		}

		public void RemoveOnLocalizeEvent(ILocalize localize)
		{
			localizeEvents.Remove(localize);
		}

		private void InvokeOnLocalize()
		{
			localizeEvents.RemoveAll(localize => localize is Object && (Object)localize == null);
			foreach (ILocalize localize in localizeEvents.ToArray()) {
				localize.OnLocalize();
			}
		}

		public static bool KeyExist(string key)
		{
			return key != null && Instance.texts.ContainsKey(key);
		}

		/// <summary>
		/// The text in the selected language, the English text where that is empty, the key itself where it is missing.
		/// </summary>
		public static string Get(string key)
		{
			List<string> row;
			if (key == null || !Instance.texts.TryGetValue(key, out row)) {
				return key;
			}
			int column = Instance.SelectedLanguageIndex + 1;
			return column < row.Count && row[column].Length > 0 ? row[column] : row[1];
		}

		public static string GetFormat(string key, params object[] arguments)
		{
			return string.Format(Get(key), arguments);
		}

		/// <summary>
		/// Splits CSV into rows of cells; quoted cells may hold commas, line breaks and doubled quotes.
		/// </summary>
		private static List<List<string>> ParseCsv(string csv)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < csv.Length; ++i) {
				char c = csv[i];
				if (quoted) {
					if (c != '"') {
						cell.Append(c);
					} else if (i + 1 < csv.Length && csv[i + 1] == '"') {
						cell.Append(c);
						++i;
					} else {
						quoted = false;
					}
				} else if (c == '"') {
					quoted = true;
				} else if (c == ',' || c == '\n') {
					row.Add(cell.ToString());
					cell.Length = 0;
					if (c == '\n') {
						rows.Add(row);
						row = new List<string>();
					}
				} else if (c != '\r') {
					cell.Append(c);
				}
			}
			if (cell.Length > 0 || row.Count > 0) {
				row.Add(cell.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
