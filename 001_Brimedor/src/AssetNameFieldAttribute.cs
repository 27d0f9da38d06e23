using UnityEngine;

/// <summary>
/// This attribute lets you auto-populate a string asset field with a list of assets from a given
/// directory.
/// </summary>
public class AssetNameFieldAttribute : PropertyAttribute
{
    /// <summary>
    /// Path is the directory searched; by default entries leave out the asset path and file ending,
    /// and a null filter applies no filtering.
    /// </summary>
    public AssetNameFieldAttribute(string path, bool includeAssetPath = false, bool includeFileEnding = false,
        string filter = null)
    {
        Path = path;
        IncludeAssetPath = includeAssetPath;
        IncludeFileEnding = includeFileEnding;
        Filter = filter;
    }

    public string Path { get; set; }
    public string Filter { get; set; }
    public bool IncludeAssetPath { get; set; }
    public bool IncludeFileEnding { get; set; }
}
