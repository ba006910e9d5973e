/*
 * Condition asset that is fulfilled exactly when the weapon passed in reports IsEvolved as true.
 */
using UnityEngine;

namespace CalveDex.Weapons.ScriptableConditions
{
    [CreateAssetMenu(menuName = "Weapons/Scriptable Conditions/Is Evolved")]
    public class WeaponScriptableCondition_IsEvolved : WeaponScriptableCondition
    {
        public override bool IsFulfilled(Weapon weapon)
        {
            return weapon.IsEvolved;
        }
    }
}
