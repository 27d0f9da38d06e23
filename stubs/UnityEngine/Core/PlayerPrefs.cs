// Stand-in for Unity's engine: PlayerPrefs, kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
						s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : (string)p.Value;
				return s_Values;
			}
		}

		/// <summary>
		/// Each set rewrites the whole file at once in this stub, unlike Unity, which keeps changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		internal static void Reset() { s_Values = null; }
	}
}
