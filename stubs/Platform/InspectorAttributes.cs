// Stand-in for inspector-only packages (NaughtyAttributes, MackySoft SerializeReferenceExtensions, MyBox): attributes with nothing to do at run time.
using System;
using UnityEngine;

/// <summary>MackySoft: shows a type picker for a [SerializeReference] field in the inspector.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public sealed class SubclassSelectorAttribute : PropertyAttribute { }

/// <summary>MackySoft: the name and order of a type in the SubclassSelector menu.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
public sealed class AddTypeMenuAttribute : Attribute
{
    public AddTypeMenuAttribute(string menuName, int order = 0)
    {
        MenuName = menuName;
        Order = order;
    }

    public string MenuName { get; }
    public int Order { get; }
}

namespace MackySoft.SerializeReferenceExtensions
{
    // The game imports this namespace but uses nothing of it; this type lets the import compile.
    public static class TypeMenuUtility
    {
        public const string NullDisplayName = "<null>";
    }
}

namespace MackySoft.UnitySerializeReferenceExtensions
{
    // The game imports this namespace but uses nothing of it; this type lets the import compile.
    public static class SerializeReferenceTypeNames
    {
        public const string MenuSeparator = "/";
    }
}

namespace NaughtyAttributes
{
    /// <summary>Lets NaughtyAttributes' drawers work on the fields of a nested serializable type.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowNestingAttribute : PropertyAttribute { }
}

namespace MyBox
{
    // The game imports MyBox but uses nothing of it; this attribute lets the import compile.
    /// <summary>Shows a field in the inspector only when another field has one of the given values.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ConditionalFieldAttribute : PropertyAttribute
    {
        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues)
        {
            FieldToCheck = fieldToCheck;
            Inverse = inverse;
            CompareValues = compareValues;
        }

        public string FieldToCheck { get; }
        public bool Inverse { get; }
        public object[] CompareValues { get; }
    }
}
