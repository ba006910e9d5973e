/*
 * Condition asset that rolls Random.value against the weapon's StunChance, so each call is a fresh
 * roll and may differ.
 */
using UnityEngine;

namespace CalveDex.Weapons.ScriptableConditions
{
    [CreateAssetMenu(menuName = "Weapons/Scriptable Conditions/Stun Chance")]
    public class WeaponScriptableCondition_StunChance : WeaponScriptableCondition
    {
        public override bool IsFulfilled(Weapon weapon)
        {
            return Random.value <= weapon.StunChance;
        }
    }
}
