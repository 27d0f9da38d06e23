/*
 * Base for editor-side handlers that react to rule files being loaded, unloaded, moved or deleted.
 * Load, Unload and Delete throw NotImplementedException unless a subclass overrides them, while
 * Move just renames the file on disk. The two helpers read a JSON file and find a referenced file
 * by name.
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

    public   class  BaseCSVPostProcessLoader
    {

                    public virtual void Load(UnityEditorPath path)
                    {
                        throw new NotImplementedException("Derived PostProcessLoader must implement a load method");
                    }

                    public virtual void Unload(UnityEditorPath path)
                    {
                        throw new NotImplementedException("Derived PostProcessLoader must implement an unload method");
                    }

                    public virtual void Move(UnityEditorPath from, UnityEditorPath to)
                    {
                        // File.Move throws if a file already exists at the destination.
                        File.Move(from.FilePath, to.FilePath);
                    }

                    public virtual void Delete(UnityEditorPath path)
                    {
                        throw new NotImplementedException("Derived PostProcessLoader must implement a delete method");
                    }

        
                    /// <summary>
                    /// Null when the file is missing or does not parse. Escaping turns &lt;x&gt;
                    /// placeholders into "$x" strings.
                    /// </summary>
                    protected JObject GetJson(string assetPath, bool escapeSpecialChars = false)
                    {
            // The asset path is turned into a file path before the existence check. Read and parse
            // errors are logged with the asset path.
            string filePath = new UnityEditorPath(assetPath).FilePath;
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                return escapeSpecialChars ? new JObject().Parse(json, true) : JObject.Parse(json);
            }
            catch (Exception ex)
            {
                Log.Error("CSV", ErrorCode.Parsing, "Could not parse json: " + assetPath + "\n" + ex.Message);
                return null;
            }
        }

                    /// <summary>
                    /// Returns true if file is found
                    /// </summary>
                    protected bool AddReferenceFileUnderDirectory(List<string> container, string name, string folderPath,  string extension)
                    {
            // Searches folderPath and all its subfolders for name.extension. Only a found path is
            // added; a miss logs an error naming the file and folder.
            string path = CSVUtilities.FindFileInDirectories(name, folderPath, extension, SearchOption.AllDirectories);
            if (!string.IsNullOrEmpty(path))
            {
                container.Add(path);
                return true;
            }

            Log.Error("CSV", ErrorCode.Null, "Dependency: '" + name +"." + extension + "' does not exist or is disabled underneath folder: " + folderPath);
            return false;
        }
    }
}
