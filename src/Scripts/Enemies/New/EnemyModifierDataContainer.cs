/*
 * Turns the keyed room modifiers into final enemy stat multipliers. Each getter starts at 1, adds
 * every room modifier's current value for its stat, then scales the sum by the run's nightmare
 * settings. HP and spawn rate share one nightmare increase, and projectile speed is doubled by a
 * flag instead of a percentage.
 */
using UnityEngine;

namespace CalveDex.Managers
{
    /// <summary>
    /// The global enemy stat multipliers of a run: the room modifiers (which grow per room cleared)
    /// added together, then the run's Nightmare Mode settings on enemies.
    /// </summary>
    [CreateAssetMenu(fileName = "New Enemy Modifier Data Container", menuName = "Enemy Modifier Data Container")]
    public class EnemyModifierDataContainer : ScriptableObject
    {
        /// <summary>
        /// The keys only name the entries; every getter sums over all the values, whatever their
        /// key.
        /// </summary>
        [SerializeField]
        private SerializableDictionary<string, EnemyModifierData> _roomEnemyModifierDataList;

        public SerializableDictionary<string, EnemyModifierData> RoomEnemyModifierDataList => _roomEnemyModifierDataList;

        public float GetFinalHPModifier()
        {
            // Starting at 1 makes the room part additive. Growths of 0.1 and 0.05 at ranks 3 and 2
            // give 1 + 0.3 + 0.1 = 1.4.
            float roomModifier = 1f;
            foreach (EnemyModifierData enemyModifierData in _roomEnemyModifierDataList.Values)
            {
                roomModifier += enemyModifierData.HPModifier;
            }

            var nightmareData = CurrentRunNightmareModeData.Get();
            // The increase is a percentage: 1.4 with an increase of 50 gives 1.4 × 1.5 = 2.1, and
            // an increase of zero leaves the room value as it is.
            return roomModifier * (1f + nightmareData.BerserkerHPAndSpawnRateIncrease / 100f);
        }

        public float GetFinalDamageModifier()
        {
            float roomModifier = 1f;
            foreach (EnemyModifierData enemyModifierData in _roomEnemyModifierDataList.Values)
            {
                roomModifier += enemyModifierData.DamageModifier;
            }

            var nightmareData = CurrentRunNightmareModeData.Get();
            return roomModifier * (1f + nightmareData.EnemyDamageIncrease / 100f);
        }

        public float GetFinalMovementSpeedModifier()
        {
            float roomModifier = 1f;
            foreach (EnemyModifierData enemyModifierData in _roomEnemyModifierDataList.Values)
            {
                roomModifier += enemyModifierData.MovementSpeedModifier;
            }

            var nightmareData = CurrentRunNightmareModeData.Get();
            return roomModifier * (1f + nightmareData.EnemySpeedIncrease / 100f);
        }

        public float GetFinalSpawnRateModifier()
        {
            float roomModifier = 1f;
            foreach (EnemyModifierData enemyModifierData in _roomEnemyModifierDataList.Values)
            {
                roomModifier += enemyModifierData.SpawnRateModifier;
            }

            var nightmareData = CurrentRunNightmareModeData.Get();
            // Uses the same nightmare increase as HP.
            return roomModifier * (1f + nightmareData.BerserkerHPAndSpawnRateIncrease / 100f);
        }

        public float GetFinalProjectileSpeedModifier()
        {
            float roomModifier = 1f;
            foreach (EnemyModifierData enemyModifierData in _roomEnemyModifierDataList.Values)
            {
                roomModifier += enemyModifierData.ProjectileSpeedModifier;
            }

            var nightmareData = CurrentRunNightmareModeData.Get();
            // The flag doubles the summed room value, so 1.4 becomes 2.8.
            return nightmareData.DoubleEnemyProjectileSpeed ? roomModifier * 2f : roomModifier;
        }
    }
}
