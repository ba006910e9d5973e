/*
 * Marker attribute for fields, with no members or behavior.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class AutomaticKeysAttribute : Attribute
{
}
