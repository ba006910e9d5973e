using System;
using UnityEngine;

/// <summary>
/// Represent an optional argument that has a toggle in the inspector.
/// </summary>
[Serializable]
public struct Optional<T>
{
    /// <summary>
    /// This constructor always enables the value. default(Optional&lt;T&gt;) has Enabled false and
    /// a default Value.
    /// </summary>
    public Optional(T value)
    {
        Enabled = true;
        Value = value;
    }

    [field: SerializeField]
    public bool Enabled { get; private set; }
    [field: SerializeField]
    public T Value { get; private set; }
}
