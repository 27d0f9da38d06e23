using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component creates the constant string by doing a string.Format on
/// a given string with given parameters.
/// </summary>
[Serializable]
public class ObjectFormatLabel : Brimedor.UI.ValueLabel<object[]>
{
    /// <summary>
    /// Value is passed as the params array, so each element fills one placeholder, for example
    /// "{0}/{1}" with {3, 5} gives "3/5".
    /// </summary>
    protected override string CreateFormat()
    {
        return string.Format(Format, Value);
    }
}
