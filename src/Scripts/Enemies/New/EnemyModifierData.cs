using System;
using UnityEngine;

namespace CalveDex.Managers
{
    /// <summary>
    /// A set of enemy stat modifiers that grow each time a room is cleared.
    /// Each stat has a growth (added to its multiplier per rank) and a rank that goes up by one per room cleared.
    /// </summary>
    [Serializable]
    public class EnemyModifierData
    {
        #region Variables

        [Header("Growth Per Room Cleared")]
        [SerializeField, Min(0f)] float _hpModifierGrowth;
        [SerializeField, Min(0f)] float _damageModifierGrowth;
        [SerializeField, Min(0f)] float _movementSpeedModifierGrowth;
        [SerializeField, Min(0f)] float _spawnRateModifierGrowth;
        [SerializeField, Min(0f)] float _projectileSpeedModifierGrowth;

        #endregion Variables

        #region Properties

        public float HPModifierGrowth => _hpModifierGrowth;
        public float DamageModifierGrowth => _damageModifierGrowth;
        public float MovementSpeedModifierGrowth => _movementSpeedModifierGrowth;
        public float SpawnRateModifierGrowth => _spawnRateModifierGrowth;
        public float ProjectileSpeedModifierGrowth => _projectileSpeedModifierGrowth;

        public int HPModifierRank { get; private set; }
        public int DamageModifierRank { get; private set; }
        public int MovementSpeedModifierRank { get; private set; }
        public int SpawnRateModifierRank { get; private set; }
        public int ProjectileSpeedModifierRank { get; private set; }

        public float HPModifier => _hpModifierGrowth * HPModifierRank;
        public float DamageModifier => _damageModifierGrowth * DamageModifierRank;
        public float MovementSpeedModifier => _movementSpeedModifierGrowth * MovementSpeedModifierRank;
        public float SpawnRateModifier => _spawnRateModifierGrowth * SpawnRateModifierRank;
        public float ProjectileSpeedModifier => _projectileSpeedModifierGrowth * ProjectileSpeedModifierRank;

        #endregion Properties

        /// <summary>
        /// Starts a run: the ranks begin again from zero (the data lives on in its container between runs).
        /// </summary>
        public void Initialize(EnemyModifierDataContainer container)
        {
            HPModifierRank = 0;
            DamageModifierRank = 0;
            MovementSpeedModifierRank = 0;
            SpawnRateModifierRank = 0;
            ProjectileSpeedModifierRank = 0;
        }

        public void IncrementHPModifierRank()
        {
            HPModifierRank++;
        }

        public void IncrementDamageModifierRank()
        {
            DamageModifierRank++;
        }

        public void IncrementMovementSpeedModifierRank()
        {
            MovementSpeedModifierRank++;
        }

        public void IncrementSpawnRateModifierRank()
        {
            SpawnRateModifierRank++;
        }

        public void IncrementProjectileSpeedModifierRank()
        {
            ProjectileSpeedModifierRank++;
        }
    }
}
