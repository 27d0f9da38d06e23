/*
 * Turns objects into JSON with Json.NET and stores them either as files under the project's
 * Assets/Resources folder or as PlayerPrefs strings, then reads them back as a requested type.
 * There are two ways to address data: a raw path with a PathType, or a name and group that GetPath
 * or GetPrefKey turn into a location. The JsonSerializerSettings and StorageFormat passed to the
 * constructor drive every write and read, and only StorageFormat.Json is handled. Most failures
 * are logged through Log.Error and become empty text or default(TData) instead of exceptions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Brimedor.Storage
{
    public class JsonDotNetDataSerializer : IDataSerializer
    {
        /// <summary>
        /// Assigned to JsonTextWriter.Indentation in SerializeWithWriter, so each nesting level of
        /// the path-based output is indented by five indent characters.
        /// </summary>
        private const int MaxIndentationLevel = 5;
        /// <summary>
        /// Root for Filepath locations built by GetPath, i.e. "&lt;dataPath&gt;/Resources/". The
        /// trailing slash lets GetPath append the group directly.
        /// </summary>
        private string _resourceFolderFileDestination;
        private JsonSerializerSettings _settings;
        private StorageFormat _format;
        private readonly Formatting _formatting = Formatting.Indented;

        /// <summary>
        /// The settings object is stored by reference and reused for every serialise and
        /// deserialise call, so later changes to it affect this serializer too.
        /// </summary>
        public JsonDotNetDataSerializer(JsonSerializerSettings defaultSettings
                                            , StorageFormat format
                                            , string storagePrefPrefix)
        {
            _settings = defaultSettings;
            _format = format;
            _resourceFolderFileDestination = UnityEngine.Application.dataPath + "/Resources/";
            StoragePrefPrefix = storagePrefPrefix;
        }

        public string StoragePrefPrefix { get; private set; }

        /// <summary>
        /// Writes obj as JSON to a file and returns the text. For destPath "Saves/slot1",
        /// ContainsFileExtension sees "/slot1" with no dot, so the file written is
        /// "Saves/slot1.json". The text is returned even if SaveAsset declines or fails to write.
        /// </summary>
        public object Seralize(object obj, PathType pathType, string destPath)
        {
            string serialisedText = SerializeWithWriter(obj, _formatting, _settings);

            // Save serailised object to file/s
            if (_format == StorageFormat.Json)
            {
                // Allows us to optionally specify extension in path.
                if (!ContainsFileExtension(destPath)) destPath += GetJsonDotNetExtension(_format);

                // save to resource.
                SaveAsset(serialisedText, destPath);
            }
            else
            {
                // For other formats nothing is written, and the returned object is the bool false
                // rather than a string.
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return false;
            }

            return serialisedText;
        }

        /// <summary>
        /// This name-and-group overload serialises through JsonConvert, so it uses Json.NET's
        /// default indentation instead of MaxIndentationLevel, and serialisation exceptions reach
        /// the caller. The text is returned for every destination, including unsupported ones where
        /// nothing is stored.
        /// </summary>
        public object Seralize(object obj, string name, string group, StorageLocation destination)
        {
            string serialisedText = JsonConvert.SerializeObject(obj, _formatting, _settings);

            switch (destination)
            {
                case StorageLocation.PlayerPref:
                    // Example key: prefix "Game", group "Levels" and name "L1" give
                    // "Game.Levels.L1".
                    UnityEngine.PlayerPrefs.SetString(GetPrefKey(name, group), serialisedText);
                    break;
                case StorageLocation.Resource:
                    // Written to "<dataPath>/Resources/<group>/<name>.json", the same place that
                    // the Resource branch of Deserialise loads "<group>/<name>" from through
                    // Resources.Load.
                    SaveAsset(serialisedText, name, group);
                    break;
                default:
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "Serialisation destination is not supported: " + destination);
                    break;
            }

            return serialisedText;
        }

        /// <summary>
        /// Streams through a JsonTextWriter so that Formatting and Indentation can be set. A null
        /// obj gives an empty string, which SaveAsset then refuses to write. Any exception is
        /// logged together with the object and also yields an empty string.
        /// </summary>
        private string SerializeWithWriter(object obj
            , Formatting formatting
            , JsonSerializerSettings settings)
        {
            if (obj == null) return string.Empty;


            try
            {
                var jsonSerializer = JsonSerializer.Create(settings);

                var stringBuilder = new StringBuilder(512);
                var stringWriter = new System.IO.StringWriter(stringBuilder, CultureInfo.InvariantCulture);

                // Disposing the writer flushes all output into the builder. StringWriter.ToString
                // still returns that text afterwards.
                using (var jsonWriter = new JsonTextWriter(stringWriter))
                {
                    jsonWriter.Formatting = formatting;
                    jsonWriter.Indentation = MaxIndentationLevel;

                    jsonSerializer.Serialize(jsonWriter, obj);
                }

                return stringWriter.ToString();
            }
            catch (Exception e)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerSerializeFailed, e + ": " + obj);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads JSON text by path and converts it to TData. A read failure or empty text gives
        /// default(TData); a read failure is logged both here and inside TryGetAsset. Malformed
        /// JSON is not caught, so Json.NET exceptions reach the caller.
        /// </summary>
        public TData Deserialise<TData>(PathType pathType, string sourcePath)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Json)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return default(TData);
            }

            string json;


            if (!TryGetAsset(pathType, sourcePath, out json))
            {
                Log.Error("DATA", ErrorCode.JsonDotNetSerializerDerializeFailed, "Deserialisation failed: " + sourcePath);
            }

            // Have text asset, but is it data?
            if (!string.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject<TData>(json, _settings);

            return default(TData);
        }

        /// <summary>
        /// For PlayerPref, a missing key makes PlayerPrefs.GetString return an empty string. For
        /// Resource, "&lt;group&gt;/&lt;name&gt;" is loaded through Resources.Load. Empty text from
        /// any source gives default(TData).
        /// </summary>
        public TData Deserialise<TData>(string name, string group, StorageLocation source)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Json)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return default(TData);
            }

            string json = string.Empty;


            switch (source)
            {
                case StorageLocation.PlayerPref:
                    json = UnityEngine.PlayerPrefs.GetString(GetPrefKey(name, group));
                    break;
                case StorageLocation.Resource:
                    {
                        string text;
                        if (TryGetAsset(PathType.Assetpath, name, group, out text))
                        {
                            json = text;
                        }
                        break;
                    }
                default:
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "Derialisation from source is not supported: " + source);
                    break;
            }

            if (!string.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject<TData>(json, _settings);

            return default(TData);
        }

        /// <summary>
        /// For Assetpath, path is a Resources-relative path without an extension, as Resources.Load
        /// expects. For Filepath, ".json" is added only when the last path segment has no dot. Any
        /// other PathType leaves text empty. Success means non-empty text, so an empty file counts
        /// as a failure.
        /// </summary>
        private bool TryGetAsset(PathType pathType, string path, out string text)
        {
            text = string.Empty;

            // Load from a resource folder text asset.
            if (pathType == PathType.Assetpath)
            {
                var textAsset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;

                if (textAsset != null)
                {
                    text = textAsset.text;
                }
                else
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerDerializeFailed, "Failed to load at path: " + path);
                }
            }
            else if (pathType == PathType.Filepath)
            {
                try
                {
                    // Allows us to optionally specify extension in path.
                    if (!ContainsFileExtension(path)) path += GetJsonDotNetExtension(_format);

                    text = File.ReadAllText(path);
                }
                catch (Exception ex)
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerFailedReadFile, "Could not read file: " + ex.Message);
                }
            }

            return !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Works like the path overload but builds the location from group and name. The Filepath
        /// form from GetPath already ends in the extension, so none is added here.
        /// </summary>
        private bool TryGetAsset(PathType pathType, string name, string group, out string text)
        {

            text = string.Empty;

            if (pathType == PathType.Assetpath)
            {
                string path = GetPath(PathType.Assetpath, name, group);
                var textAsset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;

                if (textAsset != null)
                {
                    text = textAsset.text;
                }
                else
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerDerializeFailed, "Failed to load at path: " + path);
                }
            }
            else if (pathType == PathType.Filepath)
            {
                string path = GetPath(PathType.Filepath, name, group);

                try
                {
                    text = File.ReadAllText(path);
                }
                catch (Exception ex)
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerFailedReadFile, "Could not read file: " + ex.Message);
                }
            }

            return !string.IsNullOrEmpty(text);
        }

        private bool SaveAsset(string text, string name, string group)
        {
            var path = GetPath(PathType.Filepath, name, group);

            return SaveAsset(text, path);
        }

        /// <summary>
        /// Looks for a dot only after the last '/', so "Saves/v1.2/slot" has no extension while
        /// "Saves/slot.json" has one. A path with no '/' at all is reported as having no extension.
        /// </summary>
        private bool ContainsFileExtension(string path)
        {
            var slashIndex = path.LastIndexOf("/");

            // Check if directory ContainsFileExtension at all.
            if (slashIndex == -1)
                return false;

            var fileName = path.Substring(slashIndex);

            return fileName.Contains(".");
        }

        /// <summary>
        /// Refuses empty text and "{}", which is what an object with no serialised members
        /// produces, and returns false. Otherwise it creates any missing directories and overwrites
        /// the file. IO exceptions are logged and give false.
        /// </summary>
        private bool SaveAsset(string text, string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(text) && text != "{}")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, text);
                }
                else
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerSaveAssetFailed, "Cancelled save of resource but saw text was empty: " + path);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "Failed to save resource at path: " + path + ". Caught Exception: " + ex.Message + "\n\n" + ex.StackTrace);
                return false;
            }

            return true;
        }

        private string GetPrefKey(string name, string group)
        {
            StringBuilder sb = new StringBuilder(StoragePrefPrefix);
            sb.Append(".");
            sb.Append(group);
            sb.Append(".");
            sb.Append(name);

            return sb.ToString();
        }

        /// <summary>
        /// For group "UI" and name "Menu", Filepath gives "&lt;dataPath&gt;/Resources/UI/Menu.json"
        /// and Assetpath gives "UI/Menu". The Assetpath form has no root or extension, as
        /// Resources.Load needs.
        /// </summary>
        private string GetPath(PathType pathType, string name, string group)
        {
            StringBuilder sb = new StringBuilder();

            if (pathType == PathType.Filepath)
            {
                sb.Append(_resourceFolderFileDestination);
            }

            sb.Append(group);
            sb.Append("/");

            sb.Append(name);

            // File system ext.
            if (pathType == PathType.Filepath)
            {
                sb.Append(GetJsonDotNetExtension(_format));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns ".json" while the serializer's _format is Json; otherwise it logs and falls back
        /// to ".txt".
        /// </summary>
        private string GetJsonDotNetExtension(StorageFormat format)
        {
            if (_format == StorageFormat.Json)
            {
                return ".json";
            }

            Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "format is not a valid for json dot net: " + _format.ToString());
            return ".txt";
        }
    }
}
