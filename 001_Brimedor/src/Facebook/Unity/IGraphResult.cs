/*
 * Facebook Graph result that exposes its data as an object list.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IGraphResult : IResult
	{
		IList<object> ResultList
		{
			get;
		}
	}
}
