// Stand-in for Prime31's FacebookResultsPaging: the paging part of a Facebook result (unread by the game).
namespace Prime31
{
	public class FacebookResultsPaging
	{
	}
}
