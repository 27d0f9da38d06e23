/*
 * Lazily created singleton holding two Json.NET settings objects and a map from StorageFormat to
 * IDataSerializer. The first access to Instance, directly or through Settings or FullTypeSettings,
 * runs Init, which configures both settings and registers one JSON and one Proto serializer.
 * GetSerializer looks them up afterwards. Settings returns the same object that was handed to the
 * JSON serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Brimedor.Storage
{
    public class DataSerializationManager
    {
        private static DataSerializationManager _instance;

        private Dictionary<StorageFormat, IDataSerializer> _dataSerializationFascades;

        private JsonSerializerSettings _fullTypeJsonSettings = new JsonSerializerSettings();

        private JsonSerializerSettings _jsonSettings = new JsonSerializerSettings();

        public static DataSerializationManager Instance
        {
            get
            {
                if (DataSerializationManager._instance != null)
                {
                    return DataSerializationManager._instance;
                }
                DataSerializationManager._instance = new DataSerializationManager();
                // Init runs once, right after construction and before the instance is first
                // returned, so the settings and the serializer map are ready for every caller.
                DataSerializationManager._instance.Init();
                return DataSerializationManager._instance;
            }
        }

        private void Init()
        {
            // With both settings, unknown JSON members are ignored when reading, and null or
            // default-valued members are left out when writing.
            this._jsonSettings.MissingMemberHandling = MissingMemberHandling.Ignore;
            this._jsonSettings.NullValueHandling = NullValueHandling.Ignore;
            this._jsonSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
            this._fullTypeJsonSettings.MissingMemberHandling = MissingMemberHandling.Ignore;
            this._fullTypeJsonSettings.NullValueHandling = NullValueHandling.Ignore;
            this._fullTypeJsonSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
            // The full-type variant also writes and reads type names for every object.
            this._fullTypeJsonSettings.TypeNameHandling = TypeNameHandling.All;
            this._dataSerializationFascades = new Dictionary<StorageFormat, IDataSerializer>();
            // The JSON serializer receives the plain settings, not the full-type ones. Both
            // serializers share the "Brimedor" argument.
            this._dataSerializationFascades.Add(StorageFormat.Json, new JsonDotNetDataSerializer(this._jsonSettings, StorageFormat.Json, "Brimedor"));
            this._dataSerializationFascades.Add(StorageFormat.Proto, new ProtoBuffDataSerializer("Brimedor"));
        }

        public static JsonSerializerSettings Settings
        {
            get
            {
                return DataSerializationManager.Instance._jsonSettings;
            }
        }

        public static JsonSerializerSettings FullTypeSettings
        {
            get
            {
                return DataSerializationManager.Instance._fullTypeJsonSettings;
            }
        }

        /// <summary>
        /// Only Json and Proto are registered; any other format throws NotImplementedException.
        /// </summary>
        public IDataSerializer GetSerializer(StorageFormat format)
        {
            if (this._dataSerializationFascades.ContainsKey(format))
            {
                return this._dataSerializationFascades[format];
            }
            throw new NotImplementedException("No data serializer is assigned for this storage format '" + format + "' Please add it to this class.");
        }
    }
}
