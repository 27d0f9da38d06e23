/*
 * Facebook result describing an app link: its URL, target URL, ref and extras.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IAppLinkResult : IResult
	{
		string Url
		{
			get;
		}

		string TargetUrl
		{
			get;
		}

		string Ref
		{
			get;
		}

		IDictionary<string, object> Extras
		{
			get;
		}
	}
}
