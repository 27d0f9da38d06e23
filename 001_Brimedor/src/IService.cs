/// <summary>
/// A service that the ServiceSelector lists and can mark ready.
/// </summary>
public interface IService
{
	string Name { get; }

	bool IsReady { get; set; }
}
