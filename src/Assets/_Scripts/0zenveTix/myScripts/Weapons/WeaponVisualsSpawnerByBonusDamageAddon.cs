/*
 * Uses the DamageOverTimeAddon's DamageablesDamagedCount directly as the prefab index, so with 3
 * prefabs a count of 0 picks the first and any count of 2 or more picks the last after the base
 * clamp.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class WeaponVisualsSpawnerByBonusDamageAddon : WeaponVisualsSpawnerAddon
    {
        [Header("Local Dependencies - Bonus Damage")]
        [SerializeField] private DamageOverTimeAddon _damageOverTimeAddon;
        
        protected override int GetVisualsToSpawnIndex_Internal()
        {
            return _damageOverTimeAddon.DamageablesDamagedCount;
        }
        
        protected override void OnValidate()
        {
            base.OnValidate();
            
            if (_damageOverTimeAddon == null)
            {
                _damageOverTimeAddon = GetComponent<DamageOverTimeAddon>();
            }
        }
    }
}
