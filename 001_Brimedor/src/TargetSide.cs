/// <summary>
/// Whether targeting applies to enemies or to friends.
/// </summary>
public enum TargetSide
{
	Enemy,
	Friend
}
