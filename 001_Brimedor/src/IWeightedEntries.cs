/// <summary>
/// A collection of weighted entries that can compute its maximum weight as a float.
/// </summary>
public interface IWeightedEntries
{
	float CalculateMaxWeight();
}
