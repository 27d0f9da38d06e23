/*
 * Stores objects in the binary form produced by a shared TrollsSerializer, either as ".bytes"
 * files under Assets/Resources or as Base64 strings in PlayerPrefs, and reads them back. It offers
 * the same two addressing schemes as the JSON serializer: a raw path with a PathType, or a name
 * and group resolved by GetPath or GetPrefKey. The format is set to StorageFormat.Proto in the
 * constructor. Reading by name and group accepts only the Resource location, so values written to
 * PlayerPrefs are not read back through this class.
 */
using System;
using System.IO;
using ProtoBuf;

namespace Brimedor.Storage
{
    public class ProtoBuffDataSerializer : IDataSerializer
    {
        /// <summary>
        /// Static, so every instance of this class shares one serializer object.
        /// </summary>
        private static readonly TrollsSerializer ProtoSerializer = new TrollsSerializer();

        private string _resourceFolderFileDestination;
        private StorageFormat _format;

        public ProtoBuffDataSerializer(string storagePrefPrefix)
        {
            _format = StorageFormat.Proto;
            _resourceFolderFileDestination = UnityEngine.Application.dataPath + "/Resources/";
            StoragePrefPrefix = storagePrefPrefix;
        }

        public string StoragePrefPrefix { get; private set; }

        /// <summary>
        /// Serialises obj and writes the bytes to destPath with ".bytes" always appended, so
        /// "Saves/world" becomes "Saves/world.bytes"; an existing extension is not detected.
        /// Returns the byte array, or null when serialisation throws. A failed write is logged by
        /// SaveAsset, but the bytes are still returned.
        /// </summary>
        public object Seralize(object obj, PathType pathType, string destPath)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Proto)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return new byte[0];
            }

            var stream = new MemoryStream();
            byte[] bytes = null;

            try
            {
                // write to stream
                ProtoSerializer.Serialize(stream, obj);
                // to bytes array
                bytes = stream.ToArray();

                var destinationPath = destPath + ".bytes";

                // save to resource.
                 SaveAsset(bytes, destinationPath);

            }
            catch (Exception ex)
            {
                Log.Error("Storage", ErrorCode.BadArgument, "obj: " + obj + " destPath: " + destPath + " exception: " + ex.Message);
            }

            return bytes;
        }

        /// <summary>
        /// Serialisation exceptions are not caught in this overload. PlayerPrefs only holds
        /// strings, so the bytes are stored as Base64. Resource writes
        /// "&lt;dataPath&gt;/Resources/&lt;group&gt;/&lt;name&gt;.bytes". The raw bytes are
        /// returned for every destination.
        /// </summary>
        public object Seralize(object obj, string name, string group, StorageLocation destination)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Proto)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return null;
            }

            var stream = new MemoryStream();
            ProtoSerializer.Serialize(stream, obj);
            var bytes = stream.ToArray();

            switch (destination)
            {
                case StorageLocation.PlayerPref:
                    {
                        UnityEngine.PlayerPrefs.SetString(GetPrefKey(name, group), Convert.ToBase64String(bytes));
                        break;
                    }
                case StorageLocation.Resource:
                    {
                        SaveAsset(bytes, name, group);
                        break;
                    }
                default:
                    {
                        Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "Serialisation destination is not supported: " + destination);
                        break;
                    }
            }

            return bytes;
        }

        /// <summary>
        /// Reads bytes by path and asks the shared serializer for a TData, passing default(TData)
        /// as the starting value. Deserialisation exceptions are not caught here.
        /// </summary>
        public TData Deserialise<TData>(PathType pathType, string sourcePath)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Proto)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "JsonDotNet Serializer does not implement this format: " + _format);
                return default(TData);
            }

            byte[] bytes;
            if (TryGetAsset(pathType, sourcePath, out bytes))
            {
                using (MemoryStream memory = new MemoryStream(bytes))
                {
                    var data = default(TData);

                    var result = ProtoSerializer.Deserialize(memory, data, typeof(TData));
                    // The 'is' test rejects null and objects of other types, so data stays
                    // default(TData) instead of an invalid cast being thrown.
                    if (result is TData) data = (TData)result;

                    memory.Close();

                    return data;
                }
            }
            else
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerSaveAssetFailed, "failed to deserialise byte array at source: " + sourcePath);
                return default(TData);
            }
        }

        /// <summary>
        /// Only the Resource source is read, through Resources.Load of
        /// "&lt;group&gt;/&lt;name&gt;". PlayerPref or any other source is logged and returns
        /// default(TData).
        /// </summary>
        public TData Deserialise<TData>(string name, string group, StorageLocation source)
        {
            // Serializer doesnt support format.
            if (_format != StorageFormat.Proto)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "ProtoBuff Serializer does not implement this format: " + _format);
                return default(TData);
            }

            if (source != StorageLocation.Resource)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageFormat, "ProtoBuff Serializer does not implement this storage location: " + source);
                return default(TData);
            }

            byte[] bytes;
            if (TryGetAsset(PathType.Assetpath, name, group, out bytes))
            {
                using (MemoryStream memory = new MemoryStream(bytes))
                {
                    var data = default(TData);

                    var result = ProtoSerializer.Deserialize(memory, data, typeof(TData));
                    if (result is TData) data = (TData)result;

                    memory.Close();

                    return data;
                }
            }
            else
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerSaveAssetFailed, "failed to deserialise byte array: " + name);
                return default(TData);
            }
        }

        /// <summary>
        /// Assetpath loads a TextAsset through Resources.Load, whose bytes property holds the raw
        /// content of a ".bytes" asset. Filepath reads path as given, with no extension added.
        /// Success only requires non-null bytes, so an empty file returns true with a zero-length
        /// array, unlike the JSON reader, which needs non-empty text.
        /// </summary>
        private bool TryGetAsset(PathType pathType, string path, out byte[] bytes)
        {
            bytes = null;

            // Load from a resource folder text asset.
            if (pathType == PathType.Assetpath)
            {
                var textAsset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;

                if (textAsset != null)
                {
                    bytes = textAsset.bytes;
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
                    bytes = File.ReadAllBytes(path);
                }
                catch (Exception ex)
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerFailedReadFile, "Could not read file: " + ex.Message);
                }
            }

            // if bytes is null, that means that there was no asset loaded.
            return bytes != null;
        }
        /// <summary>
        /// The name-and-group form. GetPath supplies "&lt;group&gt;/&lt;name&gt;" for
        /// Resources.Load, or the full file path ending in ".bytes".
        /// </summary>
        private bool TryGetAsset(PathType pathType, string name, string group, out byte[] bytes)
        {

            bytes = null;

            if (pathType == PathType.Assetpath)
            {
                string path = GetPath(PathType.Assetpath, name, group);
                var textAsset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;

                if (textAsset != null)
                {
                    bytes = textAsset.bytes;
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
                    bytes = File.ReadAllBytes(path);
                }
                catch (Exception ex)
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerFailedReadFile, "Could not read file: " + ex.Message);
                }

            }

            // if bytes is null, that means that there was no asset loaded.
            return bytes != null;
        }

        private bool SaveAsset(byte[] bytes, string name, string group)
        {
            var path = GetPath(PathType.Filepath, name, group);

            return SaveAsset(bytes, path);
        }

        /// <summary>
        /// A null array is refused and logged, but a zero-length array is still written as an empty
        /// file. Missing directories are created and an existing file is overwritten. IO exceptions
        /// are logged and give false.
        /// </summary>
        private bool SaveAsset(byte[] bytes, string path)
        {
            try
            {
                if (bytes != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, bytes);
                }
                else
                {
                    Log.Error("Storage", ErrorCode.JsonDotNetSerializerSerializeFailed, "Cancelled save of bytes resource, saw byte array was empty: " + path);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Storage", ErrorCode.JsonDotNetSerializerUnsupportedStorageLocation, "Failed to save bytes resource at path: " + path + ". Caught Exception: " + ex.Message + "\n\n" + ex.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keys have the form prefix.group.name, the same layout as the JSON serializer uses, so
        /// the two produce the same key when given the same prefix, group and name.
        /// </summary>
        private string GetPrefKey(string name, string group)
        {
            var sb = new System.Text.StringBuilder(StoragePrefPrefix);
            sb.Append(".");
            sb.Append(group);
            sb.Append(".");
            sb.Append(name);

            return sb.ToString();
        }


        /// <summary>
        /// For group "Maps" and name "Cave", Filepath gives
        /// "&lt;dataPath&gt;/Resources/Maps/Cave.bytes" and Assetpath gives "Maps/Cave" for
        /// Resources.Load.
        /// </summary>
        private string GetPath(PathType pathType, string name, string group)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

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
                sb.Append(".bytes");
            }

            return sb.ToString();
        }
    }
}
