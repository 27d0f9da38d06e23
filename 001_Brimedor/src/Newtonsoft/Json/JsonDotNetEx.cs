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
        public static void Replace(this JToken jtoken, string propertyName, string rawValue)
        {
            JToken replacement = null;
            // A value starting with a letter becomes a string, anything else is parsed as JSON.
            // The property name is not used, and an empty value throws.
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

        public static string Serialize(this JObject jobject, JsonSerializerSettings settings = null, Formatting formatting = Formatting.Indented, int maxIndentationLevel = 3)
        {
            if (settings == null)
            {
                settings = RestTools.DefaultJsonSerializationSettings;
            }
            // The formatting and indentation arguments are ignored, and output is always indented.
            return JsonConvert.SerializeObject(jobject, Formatting.Indented, settings);
        }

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
            // Turns <x> into the string "$x" so placeholders parse as JSON. This path returns a
            // new object, and the instance the method was called on is left unchanged.
            stringBuilder.Replace("<", "\"" + '$');
            stringBuilder.Replace(">", "\"");
            source = stringBuilder.ToString();
            jobject = JObject.Parse(source);
            return jobject;
        }

        public static List<KeyValuePair<string, JParam>> ToJParams(this JToken value, string parentJsonFile)
        {
            JToken jToken = value.SelectToken("_parameters");
            JToken jToken2 = value.SelectToken("_destination");
            if (jToken == null)
            {
                return null;
            }
            List<KeyValuePair<string, JParam>> list = new List<KeyValuePair<string, JParam>>();
            // Every parameter value must be a string. An entry is "file:path1,path2" or just paths
            // when "_destination" sets the file.
            Dictionary<string, string> dictionary = jToken.ToObject<Dictionary<string, string>>();
            List<string> list2 = new List<string>(dictionary.Keys);
            foreach (string current in list2)
            {
                if (!string.IsNullOrEmpty(dictionary[current]))
                {
                    string relativePath = string.Empty;
                    string text = string.Empty;
                    int num = 0;
                    if (jToken2 != null)
                    {
                        // parentJsonFile is reused, so a value taken from a prefix carries over to
                        // later entries that have no prefix.
                        parentJsonFile = jToken2.Value<string>();
                    }
                    else
                    {
                        string text2 = dictionary[current];
                        num = (text2.IndexOf(":") + 1);
                        if (num > 1)
                        {
                            parentJsonFile = dictionary[current].Substring(0, num - 1);
                        }
                    }
                    text = dictionary[current].Substring(num);
                    if (!text.Contains(","))
                    {
                        // relativePath is only set in the single-path branch. Comma lists keep an
                        // empty parent path, so each entry's path is built as "." followed by the
                        // entry.
                        relativePath = JsonDotNetEx.Path(jToken.Parent);
                        JsonDotNetEx.AddJParamToCollection(list, current, text, relativePath, parentJsonFile);
                    }
                    else
                    {
                        string[] array = text.Split(new char[]
                        {
                            ','
                        });
                        string[] array2 = array;
                        for (int i = 0; i < array2.Length; i++)
                        {
                            string relativePath2 = array2[i];
                            JsonDotNetEx.AddJParamToCollection(list, current, relativePath2, relativePath, parentJsonFile);
                        }
                    }
                }
            }
            return list;
        }

        private static void AddJParamToCollection(List<KeyValuePair<string, JParam>> jParams, string parametersID, string relativePath, string parentPath, string parentJsonFile)
        {
            string absolutePath = string.Empty;
            // Paths that already start with the parent are treated as absolute. An empty parent
            // matches every path.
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

        public static void MergeInto(this JContainer container, JToken token)
        {
            foreach (JProperty current in token.Children<JProperty>())
            {
                JProperty jProperty = current;
                // SelectToken treats the name as a path, so names with '.' or '[' may resolve to
                // nested tokens.
                JToken jToken = container.SelectToken(jProperty.Name);
                if (jToken == null)
                {
                    // Adding a property that still belongs to token may copy it, since
                    // JContainer.Add copies tokens that already have a parent.
                    container.Add(current);
                }
                else
                {
                    JObject jObject = jToken as JObject;
                    if (jObject == null)
                    {
                        // Non-object values are overwritten, not merged. This cast requires the
                        // found token's parent to be a property.
                        JProperty jProperty2 = (JProperty)jToken.Parent;
                        jProperty2.Value = jProperty.Value;
                    }
                    else
                    {
                        jObject.MergeInto(jProperty.Value);
                    }
                }
            }
        }

        public static JToken GetMerged(this JToken container, JToken token)
        {
            // A non-object base is replaced by a copy of token. Neither input is changed.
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
