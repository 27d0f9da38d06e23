/*
 * Inspector attribute holding a type, a parameter type and a label; the two-argument constructor
 * fills in the label Total.
 */
using UnityEngine;
using System;

public class CountAttribute : PropertyAttribute
{
    public CountAttribute(Type type, Type parameterType, String label)
    {
        ParameterType = parameterType;
        Type = type;
        Label = label;
    }

    public CountAttribute(Type type, Type parameterType)
        : this(type, parameterType, "Total")
    {
        //Empty
    }

    public Type ParameterType { get; set; }
    public Type Type { get; set; }
    public String Label { get; set; }
}
