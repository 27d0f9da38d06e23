/*
 * Splits a project-relative asset path such as "Assets/UI/Logo.png" into its folders, file name
 * and extension, and rebuilds an absolute file path from Application.dataPath. The static helpers
 * convert between absolute file paths and "Assets/..." paths.
 */
using UnityEngine;

public class UnityEditorPath 
{
    public UnityEditorPath(string assetPath) 
    {
        // Splits on '/' and then splits the last part at its last '.'. For "Assets/UI/Logo.png"
        // the parts are Assets, UI, Logo, png, giving Folders "Assets/UI/", Filename "Logo" and
        // Extension "png".
        string[] pathParts = assetPath.Split('/');
        string lastPart = pathParts[pathParts.Length - 1];
        int dotIndex = lastPart.LastIndexOf('.');
        if (dotIndex >= 0)
        {
            // Grows the array by one so that the file name and extension occupy the last two
            // slots.
            System.Array.Resize(ref pathParts, pathParts.Length + 1);
            pathParts[pathParts.Length - 2] = lastPart.Substring(0, dotIndex);
            pathParts[pathParts.Length - 1] = lastPart.Substring(dotIndex + 1);
        }

        AssetPath = assetPath;
        Folders = GetFolderPath(pathParts);
        Filename = pathParts[pathParts.Length - 2];
        Extension = pathParts[pathParts.Length - 1];

        // Removes the trailing "/Assets" from dataPath, giving the project root: "/Proj/Assets"
        // becomes "/Proj", and FilePath becomes "/Proj/Assets/UI/Logo.png".
        ApplicationPath = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.LastIndexOf("/Assets"));

        var sb = new System.Text.StringBuilder();

        sb.Append(ApplicationPath);
        sb.Append("/");
        sb.Append(Folders);
        sb.Append(Filename);
        sb.Append(".");
        sb.Append(Extension);

        FilePath = sb.ToString();

    }

    public string AssetPath { get; private set; }
    public string FilePath { get; private set; }
    public string Folders { get; private set; }
    public string Filename { get; private set; }
    public string Extension { get; private set; }
    public string ApplicationPath { get; private set; }

    /// <summary>
    /// Joins every part except the last two, each followed by '/', so ["Assets","UI","Logo","png"]
    /// gives "Assets/UI/".
    /// </summary>
    private string GetFolderPath(string[] pathParts)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);

        for (int i = 0; i < pathParts.Length - 2; i++)
        {
            sb.Append(pathParts[i]);
            sb.Append("/");
        }

        return sb.ToString();
    }

    public static string FileToAssetPath(string filePath)
    {
        // A path already starting with "Assets" is returned unchanged. Otherwise
        // "/Proj/Assets/UI/Logo.png" loses the dataPath "/Proj/Assets" and becomes
        // "Assets/UI/Logo.png".
        if (filePath.StartsWith("Assets")) return filePath;
        return "Assets" + filePath.Replace(UnityEngine.Application.dataPath, string.Empty);
    }

    public static string AssetToFilePath(string assetPath)
    {
        if (!assetPath.StartsWith("Assets/"))
        {
            Log.Error("Utils", ErrorCode.BadArgument, "Path is not an asset path. It does not start with 'Assets/'");
            return assetPath;
        }

        // Keeps everything from the first '/', so "Assets/UI/Logo.png" becomes
        // "/Proj/Assets/UI/Logo.png". A path not starting with "Assets/" is logged and returned as
        // given.
        return UnityEngine.Application.dataPath + assetPath.Substring(assetPath.IndexOf("/"));
    }
}
