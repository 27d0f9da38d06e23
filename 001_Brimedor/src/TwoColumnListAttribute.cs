using UnityEngine;

/// <summary>
/// Shows a list in the inspector as two columns with these headers.
/// </summary>
public class TwoColumnListAttribute : PropertyAttribute
{
	public TwoColumnListAttribute(string firstColumn, string secondColumn)
	{
		FirstColumn = firstColumn;
		SecondColumn = secondColumn;
	}

	public string FirstColumn { get; private set; }
	public string SecondColumn { get; private set; }
}
