/*
 * Picks the visual by level: level 1 gives index 0 and evolving adds one, so level 3 evolved gives
 * index 3 before the base clamp.
 */
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class WeaponVisualsSpawnerByLevelAddon : WeaponVisualsSpawnerAddon
    {
        protected override int GetVisualsToSpawnIndex_Internal()
        {
            int weaponLevel = Weapon.Level;
            if (Weapon.IsEvolved)
            {
                weaponLevel++;
            }

            return weaponLevel - 1;
        }
    }
}
