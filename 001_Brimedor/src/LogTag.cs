/// <summary>
/// Tags for Log.
/// </summary>
public static class LogTag
{
	public const string Debug = "Debug";
	public const string Village = "Village";
}
