/*
 * Launches volleys of TrumpetProjectiles from its own position, using the same Playing-only
 * cooldown and double-cast cycle as the traverse weapon, and picks the targets for its
 * projectiles. A set of recently chosen enemies is shared by every projectile and cleared at each
 * volley. It steers each new pick toward an enemy not yet claimed, so the bounces spread out. Live
 * projectiles are tracked, and any still alive are destroyed along with the weapon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
    public class TrumpetWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private TrumpetProjectile _trumpetProjectilePrefab;

        [SerializeField]
        [Header("Settings")]
        private float _prioritizeCooldownDuration = 5f;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;

        private float _projectileCount;

        private readonly HashSet<TrumpetProjectile> _activeProjectiles = new HashSet<TrumpetProjectile>();

        /// <summary>
        /// Holds enemies already handed out as targets; only membership matters.
        /// </summary>
        private readonly HashSet<Enemy> _enemyToLastHitTimestamp = new HashSet<Enemy>();

        private bool _isDoubleCast;

        private bool _doubleCastActive;

        private void Start() => _projectileCount = ProjectileCount;

        private void Update()
        {
            // Only update weapon cooldown when game is playing
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;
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

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            // Clearing here lets a new volley target enemies claimed by the previous one.
            _enemyToLastHitTimestamp.Clear();
            
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
                _isDoubleCast = !_isDoubleCast;

            for (int i = 0; i < _projectileCount; i++)
            {
                var trumpetProjectile = Instantiate(_trumpetProjectilePrefab, transform.position, Quaternion.identity);
                trumpetProjectile.Initialize(this);
                trumpetProjectile.Owner = this;
                _activeProjectiles.Add(trumpetProjectile);
            }

            _projectileCount = ProjectileCount;
            _onProjectileShot?.Invoke();
        }

        public Enemy FindTargetEnemy(TrumpetProjectile trumpetProjectile, float radius, Func<Enemy, Enemy, bool> ignoreCondition)
        {
            var potentialTargets = 
                DamageableHelper
                    .FindAllDamageableInCircleSortedByHp(trumpetProjectile.transform.position, radius)
                    .OfType<Enemy>().ToList();
            
            // Candidates arrive in the helper's HP order. The first one that passes
            // ignoreCondition and is not yet in the set is claimed and returned.
            foreach (var target in potentialTargets)
            {
                if (!ignoreCondition.Invoke(trumpetProjectile.TargetEnemy, target))
                {
                    if (_enemyToLastHitTimestamp.Add(target))
                    {
                        StartCoroutine(RemoveEnemyInDictionary(target, _prioritizeCooldownDuration));
                        return target;
                    }
                }
            }

            // When every candidate is already claimed, this falls back to the first one that is
            // not the projectile's current target, bypassing both ignoreCondition and the set. It
            // returns null when there are no candidates.
            return potentialTargets.FirstOrDefault(enemy => trumpetProjectile.TargetEnemy != enemy);
        }

        public void OnProjectileDestroyed(TrumpetProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Destroy any remaining projectiles
            foreach (var go in _activeProjectiles.ToList())
                Destroy(go.gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
                return;
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }

        IEnumerator RemoveEnemyInDictionary(Enemy enemy, float time)
        {
            _enemyToLastHitTimestamp.Add(enemy);
            // Waits time plus _prioritizeCooldownDuration. FindTargetEnemy passes that same
            // duration, so the default of 5 keeps an enemy in the set for 10 seconds.
            yield return new WaitForSeconds(time + _prioritizeCooldownDuration);
            _enemyToLastHitTimestamp.Remove(enemy);
        }
    }
}
