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
		/// Editor-only; calls to it are compiled out of player builds.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void Reset()
		{
			webClient = GetComponent<AzureWebServiceClient>();
		}
	}
}
