/*
 * Aims along the local right axis of an assigned familiar action's transform. When the reference
 * is unset, OnValidate fills it from the owning object.
 */
using System;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[Serializable]
public class DirectionProvider_FamiliarActionFacing : IDirectionProvider
{
    [SerializeField]
    private FamiliarAction _familiarAction;
    
    public void Initialize()
    {
    }

    public Vector2 GetDirection()
    {
        return _familiarAction.transform.right;
    }

    public void OnValidate(MonoBehaviour monoBehaviour)
    {
        if (_familiarAction == null)
            _familiarAction = monoBehaviour.GetComponent<FamiliarAction>();
    }
}
