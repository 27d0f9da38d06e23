// Stand-in for BestHTTP's HTTPRequest, HTTPResponse and HTTPMethods: one request sent with System.Net.Http in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP
{
	/// <summary>
	/// Only Get and Post are defined here; BestHTTP's HTTPMethods also has Head, Put, Delete and
	/// other verbs.
	/// </summary>
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public class HTTPResponse
	{
		public HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		public int StatusCode { get; private set; }

		public byte[] Data { get; private set; }

		public bool IsSuccess
		{
			get { return StatusCode >= 200 && StatusCode < 300; }
		}

		public string DataAsText
		{
			get { return Encoding.UTF8.GetString(Data); }
		}
	}

	/// <summary>
	/// Send starts the request on a worker thread once the earlier ones to its host are answered (as on
	/// one connection, so none overtakes another); poll State until it leaves Processing.
	/// A failed GET is tried once more unless DisableRetry is set. There is no cache to disable.
	/// </summary>
	public class HTTPRequest
	{
		/// <summary>
		/// Each host's requests are chained, so one starts only after the previous one has ended,
		/// whether it succeeded or failed. BestHTTP itself can run several requests to one server
		/// at once.
		/// </summary>
		private static readonly Dictionary<string, Task> lastToHost = new Dictionary<string, Task>();
		private volatile HTTPRequestStates state = HTTPRequestStates.Initial;
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType)
		{
			Uri = uri;
			MethodType = methodType;
		}

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; set; }
		public byte[] RawData { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public bool IsKeepAlive { get; set; } = true;
		public bool DisableCache { get; set; }
		public bool DisableRetry { get; set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequestStates State
		{
			get { return state; }
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			state = HTTPRequestStates.Queued;
			lock (lastToHost)
				lastToHost[Uri.Authority] = (lastToHost.TryGetValue(Uri.Authority, out Task last) ? last : Task.CompletedTask).ContinueWith(_ => Run(), TaskScheduler.Default).Unwrap();
			return this;
		}

		private async Task Run()
		{
			state = HTTPRequestStates.Processing;
			int attempts = DisableRetry || MethodType != HTTPMethods.Get ? 1 : 2;
			using (var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = Timeout })
			{
				for (int attempt = 1; ; attempt++)
				{
					try
					{
						var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
						message.Headers.ConnectionClose = !IsKeepAlive;
						if (RawData != null)
							message.Content = new ByteArrayContent(RawData);
						foreach (var header in headers)
							if (message.Content == null || !message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value))
								message.Headers.TryAddWithoutValidation(header.Key, header.Value);
						using (HttpResponseMessage response = await client.SendAsync(message))
							Response = new HTTPResponse((int)response.StatusCode, await response.Content.ReadAsByteArrayAsync());
						state = HTTPRequestStates.Finished;
						return;
					}
					catch (Exception) when (attempt < attempts)
					{
					}
					catch (Exception e)
					{
						Exception = e;
						// A connect timeout also ends as TimedOut here, where BestHTTP reports it
						// with a separate ConnectionTimedOut state.
						state = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
						return;
					}
				}
			}
		}
	}
}
