/// <summary>
/// Objective outcome: -1 for failure, 0 for none, 1 for success.
/// </summary>
public enum ObjectiveState
{
	Failure = -1,
	None,
	Success
}
