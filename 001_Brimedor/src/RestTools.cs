using System;
using System.Collections;
using System.Linq;
using System.Text;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// JSON calls to the game server at BaseUrl, which the host sets (it ends with '/'). Callbacks get
/// (error, result): error is null on success, else the server's message or the failure.
/// </summary>
public static class RestTools
{
	public static string BaseUrl;

	/// <summary>
	/// Seconds every call waits before it is sent (set from the debug panel).
	/// </summary>
	public static float DebugDelay;

	public static readonly JsonSerializerSettings DefaultJsonSerializationSettings = new JsonSerializerSettings
	{
		Converters = { new StringEnumConverter() },
		DateTimeZoneHandling = DateTimeZoneHandling.Utc
	};

	private static Runner runner;

	/// <summary>
	/// Sends at once, on a runner object of its own.
	/// </summary>
	public static void Post<T>(string path, object request, Action<string, T> callback)
	{
		if (runner == null)
			runner = new GameObject("RestTools").AddComponent<Runner>();
		runner.StartCoroutine(Post(BaseUrl, path, request, callback));
	}

	/// <summary>
	/// Sends when the returned coroutine runs; it ends after the callback.
	/// </summary>
	public static IEnumerator Post<T>(string baseUrl, string path, object request, Action<string, T> callback)
	{
		return Send(HTTPMethods.Post, baseUrl + path, request, callback);
	}

	public static IEnumerator Get<T>(string pathAndQuery, Action<string, T> callback)
	{
		return Send(HTTPMethods.Get, BaseUrl + pathAndQuery, null, callback);
	}

	private static IEnumerator Send<T>(HTTPMethods method, string url, object body, Action<string, T> callback)
	{
		if (DebugDelay > 0f)
			yield return new WaitForSecondsRealtime(DebugDelay);

		var request = new HTTPRequest(new Uri(url), method);
		if (body != null)
		{
			request.AddHeader("Content-Type", "application/json");
			request.RawData = Encoding.UTF8.GetBytes(ToJson(body));
		}
		request.Send();
		while (request.State <= HTTPRequestStates.Processing)
			yield return null;

		string error = null;
		T result = default(T);
		if (request.State != HTTPRequestStates.Finished)
			error = request.State + ": " + request.Exception.Message;
		else if (!request.Response.IsSuccess)
			error = request.Response.DataAsText.Length > 0 ? request.Response.DataAsText : "HTTP " + request.Response.StatusCode;
		else
		{
			try
			{
				result = JsonToObject<T>(request.Response.DataAsText);
			}
			catch (JsonException e)
			{
				error = e.Message;
			}
		}
		if (error != null)
			Debug.LogWarning(url + ": " + error);
		if (callback != null)
			callback(error, result);
	}

	public static T JsonToObject<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, DefaultJsonSerializationSettings);
	}

	public static string ToJson(object obj)
	{
		return JsonConvert.SerializeObject(obj, DefaultJsonSerializationSettings);
	}

	/// <summary>
	/// Indented JSON; objects and arrays nested deeper than depth are shown as "...".
	/// </summary>
	public static string ToPrettyJson(object obj, int depth)
	{
		JToken root = JToken.FromObject(obj, JsonSerializer.Create(DefaultJsonSerializationSettings));
		foreach (JToken deep in root.SelectTokens("..*").Where(t => t is JContainer && t.Ancestors().Count(a => !(a is JProperty)) == depth).ToList())
			deep.Replace(new JValue("..."));
		return root.ToString(Formatting.Indented);
	}

	private class Runner : MonoBehaviour
	{
	}
}
