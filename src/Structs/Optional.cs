/*
 * Pairs a serialized value with an enabled flag so a setting can be switched off while keeping its
 * value; a default instance is disabled.
 */
#region

using System;
using NaughtyAttributes;
using UnityEngine;

#endregion

[Serializable]
public struct Optional<T>
{
    #region Properties

    public bool Enabled { get => _enabled;
        set => _enabled = value;
    }

    public T Value
    {
        get => _value;
        set => _value = value;
    }

    #endregion

    #region Serialized Fields

    [SerializeField]
    [AllowNesting]
    [SerializeReference]
    private T _value;

    [SerializeField]
    private bool _enabled;

    #endregion
}
