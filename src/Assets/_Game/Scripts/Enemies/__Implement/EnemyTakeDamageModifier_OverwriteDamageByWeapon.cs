/*
 * Replaces a hit's damage amount with a fixed value when the hitting weapon's data is in the
 * configured list; other hits keep their amount.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class EnemyTakeDamageModifier_OverwriteDamageByWeapon : EnemyTakeDamageModifier
{
    [SerializeField]
    private float _damage = 1;
    [Header("Settings")]
    [SerializeField]
    private WeaponData[] _weaponDatas;
    
    public void Apply(DamageEnemyInfo damageEnemyInfo)
    {
        Weapon weapon = damageEnemyInfo.Weapon;
        
        if (weapon == null)
            return;
        
        WeaponData weaponDataOfWeapon = weapon.Data;

        // Only DamageAmount changes here; the multiplier is untouched, and an empty list never
        // matches.
        if (_weaponDatas.Any(wd => wd == weaponDataOfWeapon))
            damageEnemyInfo.DamageAmount = _damage;
    }
}
