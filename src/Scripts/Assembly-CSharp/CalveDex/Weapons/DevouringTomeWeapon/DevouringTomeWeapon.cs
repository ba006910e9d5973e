/*
 * Fires tome projectiles on a repeating cooldown while gameplay is Playing, and keeps the set of
 * live projectiles they use to avoid chasing the same enemy. Update counts time, picks the next
 * wait (the normal RechargeTime, or the short HitTimer for a follow-up cast) and calls Attack.
 * Projectiles call back FindTargetEnemy while bouncing, ApplyAdditionalEffect when their chance
 * roll succeeds, and RemoveProjectile when they are destroyed. Destroying the weapon destroys
 * every live projectile.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class DevouringTomeWeapon : Weapon
    {
        /// <summary>
        /// Shared targeting registry: an enemy is free only if no projectile in this set has it as
        /// TargetEnemy.
        /// </summary>
        private readonly HashSet<DevouringTomeProjectile> _activeProjectiles = new HashSet<DevouringTomeProjectile>();

        [Header("Asset Dependencies")]
        [SerializeField]
        private DevouringTomeProjectile _projectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;
        [SerializeField]
        private UnityEvent _onProjectileShotEnd;
        /// <summary>
        /// _isDoubleCast marks that the next cooldown completion should shorten the following wait
        /// to HitTimer. _doubleCastActive is true during that short wait and blocks another toggle.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) { return; }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting keeps the overshoot. For example, a max of 3 and a countdown of 3.02
                // leave 0.02 toward the next attack.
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
            // Trace: a normal attack whose bonus check passes sets _isDoubleCast. At the next
            // completion the wait becomes HitTimer, so that attack is quickly followed by another,
            // and after it RechargeTime resumes.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            var searchRange = Radius;
            var projectilesCount = ProjectileCount;
            _onProjectileShot?.Invoke();
            for (var i = 0; i < projectilesCount; ++i)
            {
                var soccerBallProjectile = Instantiate(_projectilePrefab, transform.position, Quaternion.identity);
                // Each new projectile joins the set before the next search, so the projectiles of
                // one attack go to different enemies.
                var nextTargetEnemy = FindTargetEnemy(soccerBallProjectile, searchRange);
                if (nextTargetEnemy != null)
                {
                    soccerBallProjectile.Initialize(this, nextTargetEnemy);
                }
                else
                {
                    // Projectiles without a target fan out evenly from transform.right. With 4
                    // projectiles they get 0, 90, 180 and 270 degrees from the loop index, even if
                    // some of the others found targets.
                    var angleStep = (float)i / projectilesCount;
                    var angle = angleStep * 360;
                    var startingDirection = transform.right;
                    var rotation = Quaternion.Euler(0f, 0f, angle);
                    var direction = rotation * startingDirection;
                    soccerBallProjectile.Initialize(this, (Vector2)direction);
                }
                soccerBallProjectile.Owner = this;
                _activeProjectiles.Add(soccerBallProjectile);
            }
        }

        public Enemy FindTargetEnemy(DevouringTomeProjectile soccerBallProjectile, float radius)
        {
            // Returns the first Enemy in the helper's HP-sorted order that no live projectile
            // targets, or null if none is in range.
            return DamageableHelper.FindAllDamageableInCircleSortedByHp(soccerBallProjectile.transform.position, radius)
                .OfType<Enemy>()
                .FirstOrDefault(d => _activeProjectiles.All(p => p.TargetEnemy != d));
        }

        public void ApplyAdditionalEffect()
        {
            // Sets the same state as a follow-up cast: the current countdown now runs toward
            // HitTimer instead of RechargeTime. The normal branch in Update restores RechargeTime
            // after that attack.
            CooldownCountdownMax = HitTimer;
            _doubleCastActive = true;
            _isDoubleCast = false;
        }

        public void RemoveProjectile(DevouringTomeProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            _onProjectileShotEnd?.Invoke();
            // Iterates a snapshot, because each projectile reports back through RemoveProjectile
            // when it is destroyed.
            var activeProjectiles = _activeProjectiles.ToList();
            foreach (var projectile in activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null) { return; }
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
