/*
 * HTTP verbs available for Facebook requests: GET, POST and DELETE.
 */
namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}
