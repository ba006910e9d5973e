using System;
using UnityEngine;

/// <summary>
/// Inspector attribute: the field is drawn only while the compared field holds the compared value; otherwise it is
/// hidden or shown read-only, as the disabling type says.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DrawIfAttribute : PropertyAttribute
{
    public enum DisablingType
    {
        ReadOnly,
        DontDraw
    }

    public string ComparedPropertyName { get; private set; }
    public object ComparedValue { get; private set; }
    public DisablingType DisablingTypeWhenFalse { get; private set; }

    public DrawIfAttribute(string comparedPropertyName, object comparedValue, DisablingType disablingType = DisablingType.DontDraw)
    {
        ComparedPropertyName = comparedPropertyName;
        ComparedValue = comparedValue;
        DisablingTypeWhenFalse = disablingType;
    }
}
