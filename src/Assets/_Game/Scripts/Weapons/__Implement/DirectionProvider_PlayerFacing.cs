/*
 * Aims along the right axis of the facing transform held by the parent familiar's actions
 * controller. When no familiar is assigned, OnValidate finds one among the parents.
 */
using System;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[Serializable]
public class DirectionProvider_PlayerFacing : IDirectionProvider
{
    [SerializeField]
    private Familiar _familiar;
    
    public void Initialize()
    {
    }

    public Vector2 GetDirection()
    {
        return _familiar.FamiliarActionsController.ActionsFacingTransform.right;
    }

    public void OnValidate(MonoBehaviour monoBehaviour)
    {
        if (_familiar == null)
            _familiar = monoBehaviour.GetComponentInParent<Familiar>();
    }
}
