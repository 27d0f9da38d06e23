/// <summary>
/// An entry with a settable float weight and a read-only validity flag.
/// </summary>
public interface IWeightedEntry
{
	float Weight { get; set; }

	bool IsValid { get; }
}
