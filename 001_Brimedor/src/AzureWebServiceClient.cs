/*
 * Downloads blobs from an Azure storage folder through BestHTTP and builds resource URLs under
 * that folder. Get is a coroutine: it sends a GET to ResourceFolderUrl plus a blob name, waits
 * until IsHTTPRequestActive reports the request is done, then passes a success flag and the
 * response bytes to the callback. Every URL is ResourceFolderUrl with a relative path appended, so
 * the host must set that field before any URL is built.
 */
#region using

using System;
using System.Collections;
using System.Globalization;
using BestHTTP;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

#endregion

public class AzureWebServiceClient : MonoBehaviour
{
    #region variables

    [UsedImplicitly] private static readonly string AzureBlobResourceFolderUrlFormat = "https://{0}.blob.core.windows.net/{1}/";
    [UsedImplicitly] private static readonly string StorageAccountName = "brimedorassetbundles";
    [UsedImplicitly] private static readonly string ContainerName = "trolls2";
    [UsedImplicitly] private static readonly string BlobType = "BlockBlob";
    [UsedImplicitly] private static readonly string StorageServiceVersion = "2015-04-05";

    /// <summary>
    /// Mapped to a MIME type by GetContentTypeString; any value other than JSON falls back to
    /// application/octet-stream.
    /// </summary>
    public enum ContentType
    {
        Binary,
        JSON
    }

    /// <summary>
    /// The blob folder URL that Get reads from, which the host sets (it ends with '/').
    /// </summary>
    public static string ResourceFolderUrl;

    public static bool HasActiveRequest { get; private set; }

    #endregion

    #region private methods

    [UsedImplicitly]
    private static string GetContentTypeString(ContentType contentType)
    {
        switch (contentType)
        {
            case ContentType.Binary:
                return "application/octet-stream";

            case ContentType.JSON:
                return "application/json";

            default:
                return "application/octet-stream";
        }
    }

    #endregion

    #region public methods

    // Method for getting the url resources in the Azure Storage
    [UsedImplicitly]
    public static string GetAzureResourceFolderUrl()
    {
        return ResourceFolderUrl;
    }

    [UsedImplicitly]
    public static string GetAzureResourceUrl(string resourcePath)
    {
        // A null or empty path is logged and returns an empty string rather than the bare folder
        // URL.
        if (string.IsNullOrEmpty(resourcePath))
        {
            Log.Error("HTTP", ErrorCode.RequiredArgumentNullOrEmpty, "ResourcePath string is null/empty!");
            return string.Empty;
        }

        // These checks only log: the path is appended unchanged even when one fails. For path
        // 'units/troll' the result is the folder URL followed directly by 'units/troll'.
        Log.ErrorIf("HTTP", resourcePath.Contains("."), ErrorCode.RequiredArgumentInvalid, "ResourcePath string should NOT contain its file extension");
        Log.ErrorIf("HTTP", resourcePath.Contains("\\"), ErrorCode.RequiredArgumentInvalid, "ResourcePath string contains invalid character '\\'");
        Log.ErrorIf("HTTP", resourcePath.EndsWith("/"), ErrorCode.RequiredArgumentInvalid, "ResourcePath must be a file and NOT a folder '" + resourcePath + "'");
        Log.ErrorIf("HTTP", resourcePath.Contains("//"), ErrorCode.RequiredArgumentInvalid, "ResourcePath contains an invalid folder: '" + resourcePath + "'");

        return GetAzureResourceFolderUrl() + resourcePath;
    }

    /// <summary>
    /// Initial, Queued and Processing count as in flight; any other state ends the wait in Get.
    /// </summary>
    public bool IsHTTPRequestActive(HTTPRequest request)
    {
        return request.State == HTTPRequestStates.Processing || request.State == HTTPRequestStates.Queued || request.State == HTTPRequestStates.Initial;
    }

    public IEnumerator Get(string blobName, ContentType contentType, Action<bool, byte[]> callback = null)
    {
        string url = GetAzureResourceFolderUrl() + blobName;
        var request = new HTTPRequest(new Uri(url));
        // The request may take 20 seconds overall and 10 seconds to connect. Caching is off so
        // each call fetches again, and retry stays enabled.
        request.Timeout = TimeSpan.FromSeconds(20);
        request.ConnectTimeout = TimeSpan.FromSeconds(10);
        request.IsKeepAlive = false;
        request.DisableCache = true;
        request.DisableRetry = false;

        request.Send();

        // In play mode the coroutine yields once per frame while waiting; outside play mode it
        // spins in a loop on the calling thread until the request leaves the active states.
        if (Application.isPlaying)
        {
            while (IsHTTPRequestActive(request))
            {
                yield return null;
            }
        }
        else
        {
            do
            {
            } while (IsHTTPRequestActive(request));
        }

        // Success needs both the Finished state and a successful response; the data is null when
        // no response arrived.
        if (callback != null)
            callback(request.State == HTTPRequestStates.Finished && request.Response.IsSuccess, request.Response != null ? request.Response.Data : null);
    }

    // Method for creating the canonicalized string to be used in the Azure Storageauthorization signature. Beware that order matters!
    // The construction of the string is done according to the rules found at: http://msdn.microsoft.com/en-us/library/dd179428.aspx#Anchor_3
    [UsedImplicitly]
    private static string CreateCanonicalizedString(string requestMethod, string contentLength, string contentTypeStr, string canonicalizedHeaders, string canonicalizedResource)
    {
        // Field order: method, two empty fields, content length, one empty field, content type,
        // six empty fields, then the canonicalized headers with the resource appended directly
        // after them.
        return string.Format(
            CultureInfo.InvariantCulture,
            "{0}\n\n\n{1}\n\n{2}\n\n\n\n\n\n\n{3}{4}",
            requestMethod,
            contentLength,
            contentTypeStr,
            canonicalizedHeaders,
            canonicalizedResource);
    }

    #endregion
}
