/*
 * Inspector attribute holding display labels for the X and Y parts of a vector field.
 */
using UnityEngine;

public class VectorLabelAttribute : PropertyAttribute
{
	public VectorLabelAttribute(string xLabel, string yLabel)
	{
		XLabel = xLabel;
		YLabel = yLabel;
	}

	public string XLabel { get; set; }

	public string YLabel { get; set; }
}
