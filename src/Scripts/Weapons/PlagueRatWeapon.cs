/*
 * Throws homing projectiles at random enemies on a cooldown. Awake caches the character's
 * SpriteRenderer, RechargeTime and ProjectileCount, and Update counts the cooldown during the
 * Playing state. Attack sends one projectile to each of up to _projectileCount randomly ordered
 * enemies within Radius. With no enemy in range, it throws one aimless projectile along
 * transform.right instead.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    public class PlagueRatWeapon : Weapon {
        [SerializeField]
        [Header("Asset Dependencies")]
        private PlagueRatProjectile _plagueRatProjectilePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onProjectileShot;

        private SpriteRenderer _parentRenderer;

        private bool _isDoubleCast = false;
        private bool _doubleCastActive = false;

        private int _projectileCount;

        private void Awake() {
            _parentRenderer = CharacterController.Services.CharSpriteRenderer;
            CooldownCountdownMax = RechargeTime;
            _projectileCount = ProjectileCount;
        }

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax) {
                return;
            }

            // Subtracting keeps the overshoot toward the next wait: with a max of 2 and a
            // countdown of 2.05, 0.05 carries over.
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

        [ContextMenu("Force Attack")]
        private void Attack() {
            // In the Update path _isDoubleCast is false here, so a bonus outside a follow-up
            // attack queues one.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            var afflictCount = 0;
            var afflictEnemies = false;
            // Only Enemy instances are kept, then shuffled by a random sort key. With five enemies
            // in range and a count of 3, three random ones are targeted.
            var enemiesInRange = DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius)
                .OfType<Enemy>()
                .OrderBy(_=>UnityEngine.Random.value);
            foreach (var enemy in enemiesInRange) {
                if (afflictCount >= _projectileCount) {
                    break;
                }

                var afflictProjectile = Instantiate(_plagueRatProjectilePrefab, transform.position, Quaternion.identity);
                afflictProjectile.Initialize(enemy);
                afflictProjectile.Owner = this;
                afflictEnemies = true;
                
                afflictCount++;
                _onProjectileShot?.Invoke();
            }

            if (!afflictEnemies) {
                var aimlessProjectile = Instantiate(_plagueRatProjectilePrefab, transform.position, Quaternion.identity);
                // The aimless throw takes its facing from the character's sprite flip.
                aimlessProjectile.Initialize(transform.right, _parentRenderer.flipX);
                aimlessProjectile.Owner = this;
                _onProjectileShot?.Invoke();
            }

            // Re-read after firing so the next attack uses the current ProjectileCount.
            _projectileCount = ProjectileCount;
        }

        private void OnDrawGizmosSelected() {
            if (Data == null) {
                return;
            }

            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
