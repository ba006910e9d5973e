/*
 * Spawns rat swarm projectiles at the weapon's position on a repeating cooldown, aiming them along
 * fixed offsets from transform.right. Each spawned swarm is tracked in a set, and its destroy
 * callback removes it. When the weapon is destroyed, it destroys every swarm still in the set.
 * Start also adds fearBonusStats to the talent stat modifier's EnemyInstantDeathOnSpawn, and the
 * double-cast logic in Update and Attack matches the other weapons.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.Utilities;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class ReverseRaticideWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private ReverseRaticideProjectile _ratSwarmProjectilePrefab;

        /// <summary>
        /// Projectile i takes offset i mod 4: two projectiles fire back to back (0 and 180
        /// degrees), four form a cross, and a fifth repeats 0.
        /// </summary>
        private static readonly float[] SHOOT_ANGLE_OFFSETS = { 0, 180, 90, 270 };
        private readonly HashSet<ReverseRaticideProjectile> _activeProjectiles = new HashSet<ReverseRaticideProjectile>();
        /// <summary>
        /// Snapshot of ProjectileCount read by the spawn loop and refreshed after each volley.
        /// </summary>
        private float _projectileCount;
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        [SerializeField] float fearBonusStats;
        #region Unity

        private void Start()
        {
            // The bonus is added once per Start and is additive on the shared stat data; nothing
            // in this class subtracts it again.
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).EnemyInstantDeathOnSpawn += fearBonusStats;
            _projectileCount = ProjectileCount;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting keeps the overshoot, so firing times do not drift with the frame
                // rate.
                CooldownCountdown -= CooldownCountdownMax;
                // A pending double cast makes the next gap HitTimer and flags this volley as the
                // follow-up, which stops Attack from arming another.
                if (_isDoubleCast)
                {
                    CooldownCountdownMax = HitTimer;
                    _doubleCastActive = true;
                    _isDoubleCast = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;
                    _doubleCastActive = false;
                }
                Attack();
            }
        }
        #endregion

        #region Private

        private void Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && _doubleCastActive == false)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            for (int i = 0; i < _projectileCount; i++)
            {
                ReverseRaticideProjectile ratSwarmProjectile = Instantiate(_ratSwarmProjectilePrefab, transform.position, Quaternion.identity);
                Vector2 angle = Quaternion.Euler(0, 0, SHOOT_ANGLE_OFFSETS[i % SHOOT_ANGLE_OFFSETS.Length]) * transform.right;
                // OnProjectileDestroyed is the callback that keeps _activeProjectiles in step with
                // the swarms still alive.
                ratSwarmProjectile.Initialize(angle, OnProjectileDestroyed);
                ratSwarmProjectile.Owner = this;
                _activeProjectiles.Add(ratSwarmProjectile);
            }
            _projectileCount = ProjectileCount;
        }
        private void OnProjectileDestroyed(ReverseRaticideProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Destroys any swarm still alive so that none outlives the weapon.
            foreach (ReverseRaticideProjectile projectile in _activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }
        }

        #endregion
    }
}
