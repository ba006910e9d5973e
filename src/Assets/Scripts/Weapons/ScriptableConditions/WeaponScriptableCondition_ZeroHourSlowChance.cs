/*
 * Condition asset that rolls Random.value against the SlowChance of its assigned
 * ZeroHourStatusData and ignores the weapon passed in; each call is a new roll.
 */
using UnityEngine;
#nullable enable
#pragma warning disable IDE0090

namespace CalveDex.Weapons.ScriptableConditions
{
    [CreateAssetMenu(menuName = "Weapons/Scriptable Conditions/Zero Hour Slow Chance")]
    public class WeaponScriptableCondition_ZeroHourSlowChance : WeaponScriptableCondition
    {
        [SerializeField] private ZeroHourStatusData _zeroHourStatusData;

        public override bool IsFulfilled(Weapon weapon)
        {
            return Random.value <= _zeroHourStatusData.SlowChance;
        }
    }
}
