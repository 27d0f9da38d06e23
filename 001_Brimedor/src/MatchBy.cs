/// <summary>
/// How a grid matcher picks a unit; each value is the TargetingSelectionType of the same number.
/// </summary>
public enum MatchBy
{
	Slot
}
