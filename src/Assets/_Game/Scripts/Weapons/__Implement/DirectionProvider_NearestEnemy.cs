/*
 * Aims from an origin transform toward a random enemy found within Radius, and hands off to a
 * nested fallback provider when no enemy is found. Initialize must run first: Radius stays 0 until
 * it copies the default radius, and it remains settable afterwards through the radius interface.
 */
using System;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[Serializable]
public class DirectionProvider_NearestEnemy : IDirectionProvider, IHaveRadius
{
    [SerializeField]
    [Min(0)]
    private float _defaultRadius = 1f;
    [SerializeField]
    private FamiliarAction _familiarAction;
    [SerializeField]
    private Transform _originTransform;
    [SerializeReference, SubclassSelector]
    private IDirectionProvider _fallbackDirectionProvider;
    
    public WeaponType RadiusType => WeaponType.Primary;
    public float Radius { get; set; }
    public float RadiusOriginal { get; set; }

    public void Initialize()
    {
        Radius = _defaultRadius;
        RadiusOriginal = _defaultRadius;
    }

    public Vector2 GetDirection()
    {
        Vector2 originPosition = _originTransform.position;
        Enemy enemy = DamageableHelper.FindRandomEnemyInCircle(originPosition, Radius);

        if (enemy == null)
            return _fallbackDirectionProvider.GetDirection();
        
        Vector2 direction = (Vector2)enemy.CenterPosition - originPosition;
        // The result has unit length, except that an enemy centered exactly on the origin gives a
        // zero vector.
        return direction.normalized;
    }

    public void OnValidate(MonoBehaviour monoBehaviour)
    {
        if (_familiarAction == null)
            _familiarAction = monoBehaviour.GetComponent<FamiliarAction>();
        
        // Validation is passed on so the fallback can fill its own references.
        _fallbackDirectionProvider?.OnValidate(monoBehaviour);
    }
}
