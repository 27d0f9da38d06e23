/*
 * Facebook result of creating a group, carrying the group's ID.
 */
namespace Facebook.Unity
{
	public interface IGroupCreateResult : IResult
	{
		string GroupId
		{
			get;
		}
	}
}
