/// <summary>
/// Side a unit belongs to: Trolls, Vikings, or none.
/// </summary>
public enum UnitSide
{
	Trolls,
	Vikings,
	None
}
