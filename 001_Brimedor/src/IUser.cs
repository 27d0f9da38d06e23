/// <summary>
/// A user with a settable identifier string and name.
/// </summary>
public interface IUser
{
	string Id { get; set; }

	string Name { get; set; }
}
