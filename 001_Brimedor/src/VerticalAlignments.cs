/// <summary>
/// Vertical alignment choices: top, bottom or center.
/// </summary>
public enum VerticalAlignments
{
	Top,
	Bottom,
	Center
}
