/// <summary>
/// An item carrying a settable integer sort order used for ordering.
/// </summary>
public interface ISortedDesc
{
	int SortOrder { get; set; }
}
