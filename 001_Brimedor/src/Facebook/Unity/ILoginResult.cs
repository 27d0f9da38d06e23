/*
 * Facebook login result, exposing the access token obtained on login.
 */
namespace Facebook.Unity
{
	public interface ILoginResult : IResult
	{
		AccessToken AccessToken
		{
			get;
		}
	}
}
