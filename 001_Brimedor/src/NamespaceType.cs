/// <summary>
/// Rule sets that a RuleNameAttribute field names.
/// </summary>
public static class NamespaceType
{
	public const string Levels = "Levels";
	public const string Units = "Units";
	public const string Spells = "Spells";
}
