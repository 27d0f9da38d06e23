/*
 * Vector label attribute that labels the X and Y components Min and Max.
 */
using UnityEngine;

public class MinMaxAttribute : VectorLabelAttribute
{
    public MinMaxAttribute()
        : base("Min", "Max")
    {
    }
}
