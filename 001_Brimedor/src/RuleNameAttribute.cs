/*
 * Unity property attribute carrying an optional name and an integer type, which default to null
 * and -1.
 */
using UnityEngine;

public class RuleNameAttribute : PropertyAttribute
{
    public RuleNameAttribute(string name = null, int type = -1)
    {
        Name = name;
        Type = type;
    }

    public string Name { get; set; }
    public int Type { get; set; }
}
