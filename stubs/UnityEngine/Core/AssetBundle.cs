// Stand-in for Unity's engine: AssetBundle. The bundle format is the stand-in's own, not Unity's:
// a zip archive whose every file is a TextAsset named by its file name without the extension.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					MemoryStream bytes = new MemoryStream();
					using (Stream s = entry.Open()) s.CopyTo(bytes);
					string name = Path.GetFileNameWithoutExtension(entry.Name);
					bundle.m_Assets[name] = new TextAsset(bytes.ToArray()) { m_Name = name };
				}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object { return m_Assets.TryGetValue(name, out Object o) ? o as T : null; }
	}
}
