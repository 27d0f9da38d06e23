using System;
using System.Collections;
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleService : ServiceSingleton<AssetBundleService>
	{
		[SerializeField]
		private AzureWebServiceClient webClient;

		/// <summary>
		/// Downloads the bundle's blob through the web client; the callback gets whether it
		/// succeeded and the bytes.
		/// </summary>
		public IEnumerator Download(string bundleName, Action<bool, byte[]> callback)
		{
			return webClient.Get(bundleName, AzureWebServiceClient.ContentType.Binary, callback);
		}

		/// <summary>
		/// Editor-only; calls to it are compiled out of player builds.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void Reset()
		{
			webClient = GetComponent<AzureWebServiceClient>();
		}
	}
}
