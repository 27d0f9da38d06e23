/*
 * Static paths for rule data: the binary rule folder under Assets/Resources, a JSON cache folder
 * one level above Assets, and the JSON source folder inside the project.
 */
using Brimedor.CSV;
using UnityEngine;

public static class RuleLoaderPaths
{
    public static readonly string BinaryRuleFolderFilepath = Application.dataPath + "/Resources/Rules/";
    public static readonly string JsonCacheFilepath        = Application.dataPath + "/../Brimedor/Cache/Rules/Json/";
    public static readonly string JsonSourceFilepath       = CSVRuleConfig.ProjectFolder + "Assets/Rules/JsonSource/";
}
