/// <summary>
/// Progress of a timer: Percent from 0 to 1, and Done once it has finished.
/// </summary>
public struct Progress
{
	public static readonly Progress Empty = new Progress { Done = false, Percent = 0f };
	public static readonly Progress Full = new Progress { Done = true, Percent = 1f };

	public bool Done;
	public float Percent;
}
