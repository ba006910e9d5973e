/*
 * Adds its value, 5 by default, to the weapon data's MaxBonusDamageFromEnemiesDamagedCount
 * modifier; no description method is overridden here.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(menuName = "Weapons/Weapon Data Modifier/Max Bonus Damage From Enemies Damaged Count")]
    public class WeaponDataModifier_MaxBonusDamageFromEnemiesDamagedCount : WeaponDataModifier
    {
        [SerializeField]
        private float _value = 5f;

        public override void Apply(WeaponData weaponData)
        {
            weaponData.Modifiers.MaxBonusDamageFromEnemiesDamagedCount += _value;
        }
    }
}
