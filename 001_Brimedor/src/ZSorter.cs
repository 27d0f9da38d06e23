/*
 * Maps lane row, layer and unit slot to a z depth. Each lane spans 16 layers plus one unit
 * thickness, and each layer holds 20 unit slots; row y starts at (y + 2) lanes. With unit
 * thickness t, row 1, layer 2, slot 3 gives 3·321t + 2·20t + 3t = 1006t.
 */
using UnityEngine;

public class ZSorter
{
	private const int unitCount = 20;

	public static float LaneThickness
	{
		get { return 16*LayerThickness + Constants.Instance.UnitThickness; }
	}

	public static float LayerThickness
	{
		get { return unitCount*Constants.Instance.UnitThickness; }
	}

	public static float GetBetweenZ(float gridY, bool upper)
	{
		if (upper)
		{
			return GetFrontLayerZ(gridY - 1) - Constants.Instance.UnitThickness;
		}
		else
		{
			return GetFrontLayerZ(gridY) - Constants.Instance.UnitThickness;
		}
	}

    public static float GetZ(float gridY, float layer, int unitIndex)
	{
		// The slot index wraps at 20, so units 3 and 23 share a depth.
		return (gridY + 2)*LaneThickness + layer*LayerThickness + (unitIndex%unitCount)*Constants.Instance.UnitThickness;
	}

	public static float GetFrontLayerZ(float gridY)
	{
        return GetZ(gridY, 0, 0);
	}

	public static float GetBackLayerZ(float gridY)
	{
        // The back of a lane is the last layer, 15, and the last slot, 19, while its front is
        // layer 0, slot 0.
        return GetZ(gridY, 15, 19);
	}

	public static float GetFrontZ()
	{
		return -999f;
	}

	public static float GetBackZ()
	{
		return 0;
	}

    public static float GetLavaZ()
    {
        return 0.5f;
    }
}
