/*
 * Shifts a hit's damage multiplier when the hitting weapon's range equals the configured one; a
 * hit with no weapon is left alone.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyTakeDamageModifier_AddDamageMultiplierFromWeaponRange : EnemyTakeDamageModifier
{
    [SerializeField]
    private WeaponRange _weaponRange;
    [Header("Settings")]
    [SerializeField]
    private float _multiplier = -0.5f;
    
    public void Apply(DamageEnemyInfo damageEnemyInfo)
    {
        Weapon weapon = damageEnemyInfo.Weapon;
        
        if (weapon == null)
            return;
        
        if (weapon.Data.WeaponRange != _weaponRange)
            return;
        
        // The offsets add up: an unset multiplier becomes 1 + _multiplier, so the default -0.5
        // gives 0.5, and a second matching pass gives 0.
        if (damageEnemyInfo.DamageMultiplier.HasValue)
        {
            damageEnemyInfo.DamageMultiplier += _multiplier;
        }
        else
        {
            damageEnemyInfo.DamageMultiplier = 1 + _multiplier;
        }
    }
}
