using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PRIBEVAN {
	/// <summary>
	/// File system utilities.
	/// </summary>
	public static class FileSystemUtilities {
		public static readonly string[] IgnoreFolderNames = new[] { "Ignore", "TestScenes" };
		public static readonly string DefaultSceneFolder = Application.dataPath + "/Scenes";
		public static readonly string DefaultRuleFolder = Application.dataPath + "/Resources/Rules";

		/// <summary>
		/// Paths that already start with "Assets" come back unchanged; other paths have dataPath
		/// removed and "Assets" put in front.
		/// </summary>
		public static string FileToAssetPath(string filePath) {
			if (filePath.StartsWith("Assets")) {
				return filePath;
			}
			return "Assets" + filePath.Replace(Application.dataPath, string.Empty);
		}

		/// <summary>
		/// Checks only the directory part of the path, as a case-insensitive substring, so a folder
		/// named "MyIgnoreStuff" also counts as ignored.
		/// </summary>
		public static bool IsInIgnoredFolder(string path) {
			int lastIndexOfForward = path.LastIndexOf("/");
			int lastIndexOfBack = path.LastIndexOf("\\");
			int lastIndex = lastIndexOfForward > lastIndexOfBack ? lastIndexOfForward : lastIndexOfBack;
			// A bare file name with no separator is never ignored.
			if (lastIndex < 0) {
				return false;
			}

			bool isIgnored = false;
			foreach (var ignoreName in IgnoreFolderNames) {
				if (path.Substring(0, lastIndex).ToLowerInvariant().Contains(ignoreName.ToLowerInvariant())) {
					isIgnored = true;
					break;
				}
			}
			return isIgnored;
		}

		private static string GetMetaFilePath(string dirPath) {
			return dirPath + ".meta";
		}

		/// <summary>
		/// Determines whether this instance is meta file the specified path.
		/// </summary>
		/// <returns><c>true</c> if this instance is meta file the specified path; otherwise, <c>false</c>.</returns>
		/// <param name="path">Path.</param>
		public static bool IsMetaFile(string path) {
			return path.EndsWith(".meta");
		}

		/// <summary>
		/// extension is matched with EndsWith and no dot is added; results use forward slashes.
		/// </summary>
		public static List<string> FindFilesInDirectories(string folderPath, string extension, [Optional, DefaultParameterValue(SearchOption.AllDirectories)] SearchOption depth) {
			List<string> files = new List<string>();

			if (!Directory.Exists(folderPath)) {
				return files;
			}

			string[] dir = Directory.GetFiles(folderPath, "*.*", depth);
			foreach (string item in dir) {
				if (!IsInIgnoredFolder(item) && item.EndsWith(extension)) {
					files.Add(item.Replace("\\", "/"));
				}
			}

			return files;
		}

		/// <summary>
		/// Returns every file that does not end with notIncExtension, leaving out ignored folders.
		/// </summary>
		public static List<string> FindFilesInDirectoriesNotInc(string folderPath, string notIncExtension, [Optional, DefaultParameterValue(SearchOption.AllDirectories)] SearchOption depth) {
			List<string> files = new List<string>();

			if (!Directory.Exists(folderPath)) {
				return files;
			}

			string[] dir = Directory.GetFiles(folderPath, "*.*", depth);
			foreach (string item in dir) {
				if (!IsInIgnoredFolder(item) && !item.EndsWith(notIncExtension)) {
					files.Add(item.Replace("\\", "/"));
				}
			}

			return files;
		}

		/// <summary>
		/// Returns null when the folder is missing but an empty string when no file matches; here a
		/// dot is added before extension.
		/// </summary>
		public static string FindFileInDirectories(string name, string folderPath, string extension, [Optional, DefaultParameterValue(SearchOption.AllDirectories)] SearchOption depth) {
			string filename = string.Empty;
			string fullname = name + "." + extension;
			if (!Directory.Exists(folderPath)) {
				return null;
			}

			string[] dir = Directory.GetFiles(folderPath, "*.*", depth);
			foreach (string item in dir) {
				int lastIndexOfForward = item.LastIndexOf("/");
				int lastIndexOfBack = item.LastIndexOf("\\");
				// Every result from GetFiles under folderPath contains a separator, so lastIndex
				// is not negative here.
				int lastIndex = lastIndexOfForward > lastIndexOfBack ? lastIndexOfForward : lastIndexOfBack;

				bool isIgnored = false;
				foreach (var ignoreName in IgnoreFolderNames) {
					if (item.Substring(0, lastIndex).ToLowerInvariant().Contains(ignoreName.ToLowerInvariant())) {
						isIgnored = true;
						break;
					}
				}
				if (isIgnored) {
					continue;
				}

				if (item.EndsWith(fullname)) {
					filename = item.Replace("\\", "/");
					break;
				}
			}

			return filename;
		}
	}
}
