/*
 * Extension methods over Json.NET tokens. They replace a token from raw text, parse text into a
 * JObject, set properties, deep-merge objects, and turn a "_parameters" block into JParam entries.
 * ToJParams reads the parameter map, works out a target file and one or more paths per entry, and
 * passes each to AddJParamToCollection, which makes the path absolute against the parent path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
namespace Newtonsoft.Json
{
    public static class JsonDotNetEx
    {
        /// <summary>
        /// Replaces jtoken itself within its parent; propertyName is not read. Text starting with a
        /// letter becomes a string value, so "true" stays the string "true". Anything else is
        /// parsed as JSON, so "12" becomes an integer and "[1,2]" an array.
        /// </summary>
        public static void Replace(this JToken jtoken, string propertyName, string rawValue)
        {
            JToken replacement = null;
            if (char.IsLetter(rawValue[0]))
            {
                replacement = new JValue(rawValue);
            }
            else
            {
                replacement = JToken.Parse(new string(rawValue.ToCharArray()));
            }
            jtoken.Replace(replacement);
        }

        /// <summary>
        /// Writes indented output. When no settings are passed, it uses
        /// RestTools.DefaultJsonSerializationSettings.
        /// </summary>
        public static string Serialize(this JObject jobject, JsonSerializerSettings settings = null, Formatting formatting = Formatting.Indented, int maxIndentationLevel = 3)
        {
            if (settings == null)
            {
                settings = RestTools.DefaultJsonSerializationSettings;
            }
            return JsonConvert.SerializeObject(jobject, Formatting.Indented, settings);
        }

        /// <summary>
        /// An empty source is logged and clears the object. Without special characters, the parsed
        /// children replace those of the passed object in place. With them, each '&lt;' becomes
        /// "\"$" and each '&gt;' becomes '"', so {"a":&lt;x&gt;} parses as {"a":"$x"}. That branch
        /// returns a new object and leaves the passed one unchanged, so callers must use the return
        /// value.
        /// </summary>
        public static JObject Parse(this JObject jobject, string source, bool hasSpecialCharacters = false)
        {
            if (string.IsNullOrEmpty(source))
            {
                Debug.LogError("Source was null");
                jobject.RemoveAll();
                return jobject;
            }
            if (!hasSpecialCharacters)
            {
                jobject.ReplaceAll(JObject.Parse(source));
                return jobject;
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(source);
            stringBuilder.Replace("<", "\"" + '$');
            stringBuilder.Replace(">", "\"");
            source = stringBuilder.ToString();
            jobject = JObject.Parse(source);
            return jobject;
        }

        /// <summary>
        /// Returns null when there is no "_parameters" object, whose values must all be strings.
        /// Each non-empty value such as "Units:a.b,c.d" gives file "Units" and one JParam per
        /// comma-separated path, all under the same id. A "_destination" value sets the file
        /// instead, and in that case no colon prefix is cut off. A file set by one entry carries
        /// over to later entries that have no colon.
        /// </summary>
        public static List<KeyValuePair<string, JParam>> ToJParams(this JToken value, string parentJsonFile)
        {
            JToken parameters = value.SelectToken("_parameters");
            JToken destination = value.SelectToken("_destination");
            if (parameters == null)
            {
                return null;
            }
            List<KeyValuePair<string, JParam>> jParams = new List<KeyValuePair<string, JParam>>();
            Dictionary<string, string> dictionary = parameters.ToObject<Dictionary<string, string>>();
            List<string> parameterIds = new List<string>(dictionary.Keys);
            foreach (string parameterId in parameterIds)
            {
                if (!string.IsNullOrEmpty(dictionary[parameterId]))
                {
                    string relativePath = string.Empty;
                    string paths = string.Empty;
                    int pathsStart = 0;
                    if (destination != null)
                    {
                        parentJsonFile = destination.Value<string>();
                    }
                    else
                    {
                        pathsStart = dictionary[parameterId].IndexOf(":") + 1;
                        if (pathsStart > 1)
                        {
                            parentJsonFile = dictionary[parameterId].Substring(0, pathsStart - 1);
                        }
                    }
                    paths = dictionary[parameterId].Substring(pathsStart);
                    if (!paths.Contains(","))
                    {
                        relativePath = JsonDotNetEx.Path(parameters.Parent);
                        JsonDotNetEx.AddJParamToCollection(jParams, parameterId, paths, relativePath, parentJsonFile);
                    }
                    else
                    {
                        string[] relativePaths = paths.Split(new char[]
                        {
                            ','
                        });
                        for (int i = 0; i < relativePaths.Length; i++)
                        {
                            string path = relativePaths[i];
                            JsonDotNetEx.AddJParamToCollection(jParams, parameterId, path, relativePath, parentJsonFile);
                        }
                    }
                }
            }
            return jParams;
        }

        /// <summary>
        /// A relative path that already starts with the parent path is kept as it is; otherwise the
        /// two are joined with '.'. Parent "units.troll" and "hp" give "units.troll.hp". With an
        /// empty parent every path starts with it, so "hp" stays "hp".
        /// </summary>
        private static void AddJParamToCollection(List<KeyValuePair<string, JParam>> jParams, string parametersID, string relativePath, string parentPath, string parentJsonFile)
        {
            string absolutePath = string.Empty;
            if (relativePath.StartsWith(parentPath))
            {
                absolutePath = relativePath;
            }
            else
            {
                absolutePath = parentPath + "." + relativePath;
            }
            jParams.Add(new KeyValuePair<string, JParam>(parametersID, new JParam(parametersID, absolutePath, relativePath, parentPath, parentJsonFile)));
        }

        public static JToken Find(this JToken jToken, string propertyName)
        {
            return null;
        }

        public static string Path(this JToken jToken)
        {
            return string.Empty;
        }

        /// <summary>
        /// Adds the property if it is missing, otherwise overwrites its value. Returns source so
        /// calls can be chained.
        /// </summary>
        public static JObject SetPropertyContent(this JObject source, string name, object content)
        {
            JProperty jProperty = source.Property(name);
            if (jProperty == null)
            {
                jProperty = new JProperty(name, content);
                source.Add(jProperty);
            }
            else
            {
                jProperty.Value = JToken.FromObject(content);
            }
            return source;
        }

        /// <summary>
        /// Deep-merges token's properties into container. Names go through SelectToken, so a dotted
        /// name is read as a path. A missing name is added, an existing object is merged
        /// recursively, and any other existing value, including an array, is replaced whole. For
        /// example, {"a":{"x":1,"y":2}} merged with {"a":{"y":3},"b":4} gives
        /// {"a":{"x":1,"y":3},"b":4}.
        /// </summary>
        public static void MergeInto(this JContainer container, JToken token)
        {
            foreach (JProperty jProperty in token.Children<JProperty>())
            {
                JToken existing = container.SelectToken(jProperty.Name);
                if (existing == null)
                {
                    container.Add(jProperty);
                }
                else
                {
                    JObject existingObject = existing as JObject;
                    if (existingObject == null)
                    {
                        JProperty existingProperty = (JProperty)existing.Parent;
                        existingProperty.Value = jProperty.Value;
                    }
                    else
                    {
                        existingObject.MergeInto(jProperty.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Merges into a deep copy, so the original container is not changed. If the container is
        /// not an object, a deep copy of token is returned instead.
        /// </summary>
        public static JToken GetMerged(this JToken container, JToken token)
        {
            if (container.Type != JTokenType.Object)
            {
                return token.DeepClone();
            }
            JContainer jContainer = (JContainer)container.DeepClone();
            jContainer.MergeInto(token);
            return jContainer;
        }
    }
}
