/// <summary>
/// Standard abilities charge, cool down and lock the unit; Auto ones act at once; Slave ones are
/// driven by another ability and stay when the AI drops the others.
/// </summary>
public enum AbilityPriority
{
	Standard,
	Slave,
	Auto
}
