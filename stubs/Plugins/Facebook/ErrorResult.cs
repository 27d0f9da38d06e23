// Stand-in for the Facebook Unity SDK's result objects: a failed call carrying only its error.
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal class ErrorResult : ILoginResult, IGraphResult
	{
		public ErrorResult(string error)
		{
			Error = error;
			ResultDictionary = new Dictionary<string, object>();
		}

		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get { return null; } }

		public bool Cancelled { get { return false; } }

		public AccessToken AccessToken { get { return null; } }

		public IList<object> ResultList { get { return null; } }
	}
}
