/*
 * Base asset type for a yes/no test on a Weapon, implemented by concrete condition assets.
 */
using UnityEngine;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons.ScriptableConditions
{
    public abstract class WeaponScriptableCondition : ScriptableObject
    {
        public abstract bool IsFulfilled(Weapon weapon);
    }
}
