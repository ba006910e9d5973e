/*
 * Runs an automatic weapon that, when its cooldown runs out during play, picks a random enemy
 * inside Radius and fires one GreenBatProjectile at it. Any extra projectiles are spread evenly
 * around a full circle at the same distance. The weapon keeps the projectiles it spawned in a set,
 * and each projectile leaves the set through OnProjectileDestroyed. Whatever is left is destroyed
 * when the weapon itself is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class GreenBatWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private GreenBatProjectile _greenBatProjectilePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;

        private readonly HashSet<GreenBatProjectile> _activeProjectiles = new ();

        private float _rechargeTimeCountdown;
        /// <summary>
        /// Projectile count for the next attack; it is read from ProjectileCount at Start and again
        /// after each attack.
        /// </summary>
        private int _projectileCount;
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            _projectileCount = ProjectileCount;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Add cooldown every frame
            CooldownCountdown += Time.deltaTime;

            // Attempt to attack when cooldown is over
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // The double-cast choice is made before attacking; if no enemy is found, the
                // pending flag is put back so the bonus is kept for the next try.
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

                if (Attack())
                {
                    CooldownCountdown = 0f;
                }
                else
                {
                    _isDoubleCast = wasDoubleCast;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack()
        {
            Enemy targetEnemy = DamageableHelper.FindRandomEnemyInCircle((Vector2) transform.position, Radius);

            if (targetEnemy == null)
            {
                return false;
            }

            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            // Left unnormalized, so rotated copies keep the enemy's distance.
            Vector2 dir = targetEnemy.CenterPosition - transform.position;
            GreenBatProjectile greenBatProjectile = Instantiate(_greenBatProjectilePrefab, transform.position, Quaternion.identity);
            greenBatProjectile.Initialize(this, targetEnemy);
            greenBatProjectile.Shoot();
            greenBatProjectile.Owner = this;
            _activeProjectiles.Add(greenBatProjectile);

            // Spawn extra projectiles if any
            for (int i = 1; i < _projectileCount; i++)
            {
                // With four projectiles the extras get t 0.25, 0.5 and 0.75, so they are rotated
                // 90, 180 and 270 degrees from the direction to the enemy.
                float t = (float) i / _projectileCount;
                Vector2 randomRotatedDir = Quaternion.Euler(0f, 0f, 360f * t) * dir;
                greenBatProjectile = Instantiate(_greenBatProjectilePrefab, transform.position, Quaternion.identity);
                // This overload takes an offset from the spawn point, so each extra lands at its
                // rotated offset.
                greenBatProjectile.Initialize(this, randomRotatedDir);
                greenBatProjectile.Shoot();
                greenBatProjectile.Owner = this;
                _activeProjectiles.Add(greenBatProjectile);
            }

            // Reset projectileCount
            _projectileCount = ProjectileCount;

            _onAttack?.Invoke();

            return true;
        }

        public void OnProjectileDestroyed(GreenBatProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // A copy is iterated, so the loop does not depend on the set while the projectiles'
            // destroy callbacks remove entries.
            foreach (GreenBatProjectile greenBatProjectile in _activeProjectiles.ToList())
            {
                Destroy(greenBatProjectile.gameObject);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null) return;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
