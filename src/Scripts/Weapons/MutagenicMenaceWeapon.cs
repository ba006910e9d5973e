/*
 * Fires a ring of lobbed projectiles whenever an enemy is within Radius. Update counts the
 * cooldown during the Playing state and calls Attack. Attack aims the first projectile at a random
 * enemy and spreads the rest evenly around a full circle at the same distance. Each spawned
 * projectile enters _activeProjectiles and leaves it through OnProjectileDestroyed. Any still
 * alive are destroyed along with the weapon.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    public class MutagenicMenaceWeapon : Weapon {
        [Header("Asset Dependencies")]
        [SerializeField] private MutagenicMenaceProjectile _projectilePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;

        private float _rechargeTimeCountdown;
        private int _projectileCount;

        private readonly HashSet<MutagenicMenaceProjectile> _activeProjectiles = new HashSet<MutagenicMenaceProjectile>();

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start() {
            CooldownCountdownMax = RechargeTime;
            _projectileCount = ProjectileCount;
        }

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            // If Attack finds no enemy, the countdown is not reset, so this check passes again
            // every frame until an enemy enters range. The queued double cast is restored so it is
            // not lost.
            if (CooldownCountdown >= CooldownCountdownMax) {
                bool wasDoubleCast = _isDoubleCast;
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
                
                if (Attack()) {
                    // Zeroing here drops any time past the threshold.
                    CooldownCountdown = 0f;
                }
                else
                {
                    _isDoubleCast = wasDoubleCast;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack() {
            var randomEnemy = DamageableHelper.FindRandomEnemyInCircle(transform.position, Radius);
            if (randomEnemy == null) {
                return false;
            }

            // In the Update path _isDoubleCast is false at this point, so a bonus outside a
            // follow-up attack queues one for the next cooldown, which then lasts HitTimer.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            var dir = (Vector2)(randomEnemy.CenterPosition - transform.position);
            var projectile = Instantiate(_projectilePrefab, transform.position, Quaternion.identity);
            projectile.Initialize(this, randomEnemy);
            projectile.Shoot();
            projectile.Owner = this;
            _activeProjectiles.Add(projectile);

            // Projectile i is turned i / count of a full circle from the enemy direction. With a
            // count of 4 and dir (3, 0), the other three target offsets (0, 3), (-3, 0) and (0,
            // -3).
            for (var i = 1; i < _projectileCount; i++) {
                var deg = i / (float)_projectileCount;
                var newDir = (Vector2)(Quaternion.Euler(0, 0, 360 * deg) * dir);
                projectile = Instantiate(_projectilePrefab, transform.position, Quaternion.identity);
                projectile.Initialize(this, newDir);
                projectile.Shoot();
                projectile.Owner = this;
                _activeProjectiles.Add(projectile);
            }

            // Re-read after firing so the next attack uses the current ProjectileCount.
            _projectileCount = ProjectileCount;
            _onAttack?.Invoke();
            return true;
        }

        public void OnProjectileDestroyed(MutagenicMenaceProjectile projectile) {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy() {
            // ToList iterates a snapshot, so removals made through OnProjectileDestroyed cannot
            // change the set during the loop.
            foreach (var projectile in _activeProjectiles.ToList()) {
                Destroy(projectile.gameObject);
            }
        }

        private void OnDrawGizmosSelected() {
            if (Data == null) {
                return;
            }

            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
