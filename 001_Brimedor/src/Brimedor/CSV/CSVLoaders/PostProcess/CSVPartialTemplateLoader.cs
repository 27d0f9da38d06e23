/*
 * Keeps a master template JSON for each template folder in step with the partial template files
 * beneath it. On Load it reads both files and records every "$name" placeholder of the partial as
 * a parameter path. It copies the partial into the master under the partial's file name, writes
 * both files, and reimports the spreadsheet named by the partial's "_source". Unload and Delete
 * remove that entry from the master and, if it was there, rewrite the files. Each call replaces
 * the paths and objects set by the previous one. InsertTemplateEntry uses a stored entry to build
 * a rule file entry filled from CSV values.
 */
namespace Brimedor.CSV.CSVLoaders.PostProcess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEditor;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Object = UnityEngine.Object;

    public class CSVPartialTemplateLoader : BaseCSVPostProcessLoader
    {
        /// <summary>
        /// Absolute paths of the spreadsheets to reimport after a merge, refilled by
        /// FindExternalSources.
        /// </summary>
        private List<string> _partialTemplateSourceFiles; 

        public CSVPartialTemplateLoader()
        {
            _partialTemplateSourceFiles = new List<string>();
        }


        /// <summary>
        /// The template for the entire csv directory
        /// </summary>
        public UnityEditorPath MasterTemplateAsset { get; private set; }

        // The template specifically for the given scenario/table
        public UnityEditorPath PartialTemplateAsset { get; private set; }


        public JObject MasterTemplate{get; private set;}

        public JObject PartialTemplate { get; private set; }

        /// <summary>
        /// Occurs when a new csv partial template is found
        /// </summary>
        public override void Load(UnityEditorPath path)
        {
            // If the partial fails to parse, PartialTemplate is null, so the merge throws inside
            // MergeIntoTemplate and is logged, and nothing is written or reimported.
            LoadJsonObjects(path);

            if (MergeIntoTemplate())
            {
                Export();

                // reimport the csv used to build the template
                foreach (string sourceCSV in _partialTemplateSourceFiles)
                {
                    // Removes Application.dataPath and turns backslashes into slashes, so
                    // Application.dataPath + "/Rules/x.csv" becomes "/Rules/x.csv".
                    string assetPath = sourceCSV.Replace(Application.dataPath, string.Empty).Replace('\\', '/');
                    GameRulesPostProcessorManager.Instance.GetLoader( RuleFileType.CSV).Load(new UnityEditorPath(assetPath));
                }
            }
        }

        /// <summary>
        /// Occurs when a partial tempate is deleted
        /// </summary>
        public override void Unload(UnityEditorPath path)
        {
            // Unload needs only the master; a missing master becomes an empty object. Export runs
            // only if the master held an entry named after the partial file.
            LoadMasterTemplate(path);

            if (UnloadFromTemplate())
            {
                Export();
            }
        }

        public override void Delete(UnityEditorPath path)
        {
            LoadMasterTemplate(path);

            if (DeleteFromTemplate())
            {
                Export();
            }
        }

        /// <summary>
        /// Sets both asset paths and loads the master, using an empty JObject when the file is
        /// missing or unreadable. PartialTemplate is left as the last Load set it.
        /// </summary>
        private void LoadMasterTemplate(UnityEditorPath path)
        {
            string fullMasterTemplatePath = GetMasterTemplate(path);

            PartialTemplateAsset = path;
            MasterTemplateAsset = new UnityEditorPath(fullMasterTemplatePath);
            MasterTemplate =GetJson(MasterTemplateAsset.AssetPath);

            if (MasterTemplate == null)
            {
                MasterTemplate = new JObject();
            }
        }

        /// <summary>
        /// Maps a partial under "Assets/Rules/Templates/Towers/..." to
        /// "Assets/Rules/Templates/TowersTemplate.json", using only the first folder below the
        /// templates root. The path must lie under that root with a '/' after the first folder
        /// name, or Substring throws.
        /// </summary>
        private string GetMasterTemplate(UnityEditorPath path)
        {
            string folder = path.Folders.Substring("Assets/Rules/Templates/".Length);
            folder = folder.Substring(0, folder.IndexOf("/"));
            return  "Assets/Rules/Templates/" + folder + "Template.json";

        }

        private void LoadJsonObjects(UnityEditorPath path)
        {
            // set the paths
            string fullMasterTemplatePath = GetMasterTemplate(path);

            PartialTemplateAsset = path;
            MasterTemplateAsset = new UnityEditorPath(fullMasterTemplatePath);

            //  strings with special charaters need to be escaped so error messsages are clear
            MasterTemplate = GetJson(MasterTemplateAsset.AssetPath);
            // Parsed with escaping so that its placeholders arrive as "$" strings, which
            // GenerateParams can find.
            PartialTemplate = GetJson(path.AssetPath, true);

            if (PartialTemplate == null)
            {
                Log.Error("CSV",ErrorCode.Null,"Could not Merge Partial Template, file was null: " + path.AssetPath);
                return;
            }

            // if the file doesn't exist, create it
            if (MasterTemplate == null)
            {
                MasterTemplate = new JObject();
            }

            // Added on each Load after both files are read, and skipped when the partial failed to
            // parse.
            GameRulesPostProcessorManager.Instance.IgnoreList.Add(MasterTemplateAsset.AssetPath);
        }

        /// <summary>
        /// Any exception during the merge, including one from a null partial, is logged and
        /// returned as false, so Load writes nothing.
        /// </summary>
        private bool MergeIntoTemplate()
        {
            try
            {
                return MergeTokens(PartialTemplate, MasterTemplate);
            }
            catch (Exception ex)
            {
                Log.Error("CSV", ErrorCode.Null, "Template merge failed: " + ex.Message + "\n\n" + ex.StackTrace);
                return false;
            }
        }

        private bool UnloadFromTemplate()
        {
            try
            {
                return RemoveToken(MasterTemplate, PartialTemplateAsset.Filename);           
            }
            catch (Exception ex)
            {
                Log.Error("CSV", ErrorCode.Null, "Unload from Template failed: " + ex.Message + "\n\n" + ex.StackTrace);
                return false;
            }
        }

        private bool DeleteFromTemplate()
        {
            try
            {
                // remove the template entry from the master template
                return RemoveToken(MasterTemplate, PartialTemplateAsset.Filename);
            }
            catch (Exception ex)
            {
                Log.Error("CSV", ErrorCode.Null, "Delete from template failed: " + ex.Message + "\n\n" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Writes the partial first and then the master, both indented. If the master write fails,
        /// the partial has already been rewritten.
        /// </summary>
        private  bool Export()
        {
            try
            {
                File.WriteAllText(PartialTemplateAsset.FilePath, JsonDotNetEx.Serialize(PartialTemplate, RestTools.DefaultJsonSerializationSettings, Formatting.Indented, 3));
                File.WriteAllText(MasterTemplateAsset.FilePath, JsonDotNetEx.Serialize(MasterTemplate, RestTools.DefaultJsonSerializationSettings, Formatting.Indented, 3));
                return true;


            }
            catch (Exception ex)
            {
                Log.Error("CSV", ErrorCode.Null, "File write failed: " + ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// JObject.Remove returns false when no property of that name exists, and callers then skip
        /// the export.
        /// </summary>
        private bool RemoveToken(JObject jobject, string entryName)
        {
            return jobject.Remove(entryName);

        }

        /// <summary>
        /// The partial file holds one entry, named by the file. It gets its "_parameters" and
        /// replaces that entry in the master; its "_source" names the spreadsheets to reimport.
        /// </summary>
        private  bool MergeTokens(JObject baseObject, JObject other)
        {
            // GenerateParams runs on the partial itself, so the copy in the master carries the
            // fresh "_parameters". DeepClone keeps the master's entry separate from
            // PartialTemplate. Any earlier entry of that name is replaced.
            string entryName = PartialTemplateAsset.Filename;
            GenerateParams(baseObject, baseObject);
            other[entryName] = baseObject.DeepClone();
            return FindExternalSources(entryName, other);
    }

        /// <summary>
        /// Fails when the entry has no "_source" or it is empty. Otherwise it clears the source
        /// list and adds the spreadsheet found under Assets/Rules/Spreadsheets/. A source that
        /// cannot be found is logged but still returns true, so the files are exported with nothing
        /// to reimport.
        /// </summary>
        private bool FindExternalSources(string entryName, JObject jObject)
        {
            var token = jObject[entryName]["_source"];

            if (token == null)
            {
                Log.Error("CSV", ErrorCode.Null, entryName + " template did not specify a source. Could not update the main rule file.");
                return false;
            }

            var source = token.Value<string>();
            if (string.IsNullOrEmpty(source))
            {
                Log.Error("CSV", ErrorCode.Null, entryName + " template did not specify a source. Could not update the main rule file.");
                return false;
            }

            _partialTemplateSourceFiles.Clear();
            // get dependant spreadsheet file name
            AddReferenceFileUnderDirectory(_partialTemplateSourceFiles, source, "Assets/Rules/Spreadsheets/", "csv");

            return true;
        }

        /// <summary>
        /// Rebuilds destination's "_parameters" from the "$name" strings in json, one property per
        /// name holding that token's path. A name used at paths P1 and P2 gives "P1,P2". The new
        /// object is set before the scan, so when json and destination are the same object, an
        /// older "_parameters" is dropped rather than scanned.
        /// </summary>
        public static void GenerateParams(JObject json, JObject destination)
        {
            var parameters = new JObject();
            destination["_parameters"] = parameters;

            var csvJsonReferences = FindCSVJsonPaths(json);

            for (int i = 0; i < csvJsonReferences.Count; i++)
            {
                if (parameters[csvJsonReferences[i].Key] == null)
                {
                    parameters[csvJsonReferences[i].Key] = new JValue(csvJsonReferences[i].Value);
                }
                else
                {
                    string newValue = parameters[csvJsonReferences[i].Key].ToString() + "," + csvJsonReferences[i].Value;
                    parameters[csvJsonReferences[i].Key] = new JValue(newValue);
                }

            }
        }


        public static List<KeyValuePair<string, string>> FindCSVJsonPaths(JObject json)
        {
            var found = new List<KeyValuePair<string, string>>();
            // Every token is visited, but only string values can start with '$', since objects,
            // arrays and properties print starting with '{', '[' or a quote. A lone "$" is ignored
            // by the length check.
            foreach (JToken token in json.Descendants())
            {
                if (token == null) continue;

                string value = token.ToString();

                if (value.Length > 1 && value[0] == '$' )
                {
                    found.Add(new KeyValuePair<string, string>(value.Substring(1), JsonDotNetEx.Path(token)));
                }
            }

            return found;
        }

        /// <summary>
        /// Copies the template entry into ruleFile without its "_" properties. Each parameter names a
        /// CSV value and its JSON paths, e.g. "Damage": "Levels[].Damage"; a "[]" path takes one
        /// value per entry, adding copies of the first entry as needed.
        /// </summary>
        public static  void InsertTemplateEntry(JObject ruleTemplateFile,JObject ruleFile, ICSVTable csvSource, string entryName)
        {
            // Works on a deep clone so the template itself is not changed. The parameters are read
            // before the config properties are stripped from the clone.
            var entry = (JObject)ruleTemplateFile[entryName].DeepClone();
            var parameters = entry[CSVRuleConfig.ParametersPropertyName] as JObject;
            entry.Remove(CSVRuleConfig.ParametersPropertyName);
            entry.Remove(CSVRuleConfig.SourcePropertyName);
            entry.Remove(CSVRuleConfig.DestinationPropertyName);
            ruleFile[entryName] = entry;
            if (parameters == null)
            {
                return;
            }

            foreach (JProperty parameter in parameters.Properties())
            {
                foreach (string route in parameter.Value.ToString().Split(CSVManager.Separator))
                {
                    var jParam = new JParam(parameter.Name, route.Trim(), route.Trim(), string.Empty, entryName);
                    var csvParam = new CSVParam(jParam);
                    // A "[]" route is filled once per value in the CSV column; other routes are
                    // filled once.
                    int count = jParam.ContainsMultipleEntries() ? csvSource.ValueCount(csvParam.Name) : 1;
                    for (int i = 0; i < count; i++)
                    {
                        // A path with a fixed index, e.g. "Levels[1].Damage", takes the CSV value at that index.
                        int index = csvParam.Type == CSVParam.ParamType.Indexed ? csvParam.Indexer : Math.Max(i, jParam.ArrayIndexValue);
                        JToken token = entry.SelectToken(jParam.GetEntryForIndex(i));
                        // When the array has fewer entries than there are values, its first entry
                        // is cloned and appended. The array is found by cutting the route at the
                        // multi-entry marker.
                        if (token == null && i > 0)
                        {
                            var array = (JArray)entry.SelectToken(jParam.AbsolutePath.Substring(0, jParam.AbsolutePath.IndexOf(CSVRuleConfig.TemplateMultiEntryChars)));
                            array.Add(array[0].DeepClone());
                            token = entry.SelectToken(jParam.GetEntryForIndex(i));
                        }

                        // An Array parameter writes the whole column into the token, and a Bitmask
                        // one writes ValuesAs's result as an int. Any other type writes the single
                        // value at index.
                        switch (csvParam.Type)
                        {
                            case CSVParam.ParamType.Array:
                                token.Replace(new JArray(csvSource.Values<string>(csvParam.Name).ToArray()));
                                break;
                            case CSVParam.ParamType.Bitmask:
                                token.Replace(new JValue((int)csvSource.ValuesAs(csvParam.Name, csvParam.BitmaskType)));
                                break;
                            default:
                                token.Replace(csvParam.Name, csvSource.Value<string>(csvParam.Name, index));
                                break;
                        }
                    }
                }
            }
        }

    }
}
