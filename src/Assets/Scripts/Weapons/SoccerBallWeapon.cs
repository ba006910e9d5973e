/*
 * Fires volleys of soccer balls on a cooldown and keeps every live ball in _soccerBallProjectiles.
 * FindTargetEnemy uses that set to give each ball an enemy that no other ball is chasing. Balls
 * call it again when they bounce and call RemoveProjectile when destroyed. Destroying the weapon
 * destroys every ball still in flight.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SoccerBallWeapon : Weapon
    {
        [SerializeField, Header("Asset Dependencies")]
        private SoccerBallProjectile _soccerBallProjectilePrefab;
        
        [Header("Events")]
        [SerializeField] private UnityEvent _onProjectileShot;
        
        private readonly HashSet<SoccerBallProjectile> _soccerBallProjectiles = new();
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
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
            // This runs after Update has used up the request, so a bonus here gives the next cast
            // after RechargeTime and an extra one HitTimer after that.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive) 
                _isDoubleCast = !_isDoubleCast;
            
            var radius = Radius;
            var projectileCount = ProjectileCount;
            for (var i = 0; i < projectileCount; i++)
            {
                var projectile = Instantiate(_soccerBallProjectilePrefab, transform.position, Quaternion.identity);
                // The new ball isn't registered yet, but the targets of all earlier balls are
                // excluded, so one volley spreads across distinct enemies.
                var enemy = FindTargetEnemy(projectile, radius);
                if (enemy != null)
                {
                    projectile.Initialize(this, enemy);
                }
                else
                {
                    // Untargeted balls fan out evenly from the weapon's right: with 4 projectiles,
                    // i = 0 to 3 gives 0°, 90°, 180° and 270°.
                    var angleNormalized = (float)i / projectileCount;
                    var defaultNormalized = transform.right;
                    var current = Quaternion.Euler(0f, 0f, 360f * angleNormalized) * defaultNormalized;
                    projectile.Initialize(this, current);
                }

                projectile.Owner = this;
                _soccerBallProjectiles.Add(projectile);
            }
            _onProjectileShot?.Invoke();
        }

        public Enemy FindTargetEnemy(SoccerBallProjectile soccerBallProjectile, float radius)
        {
            // Returns the first enemy in the HP-sorted circle search that no registered ball
            // targets, or null. A bouncing ball's own current target is excluded too, so it won't
            // pick the enemy it just hit.
            return DamageableHelper.FindAllDamageableInCircleSortedByHp(soccerBallProjectile.transform.position, radius)
                .OfType<Enemy>()
                .FirstOrDefault(d => _soccerBallProjectiles.All(p => p.TargetEnemy != d));
        }

        public void RemoveProjectile(SoccerBallProjectile projectile)
        {
            _soccerBallProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Iterates over a copy because each ball's OnDestroy calls RemoveProjectile on this
            // set.
            foreach (var projectile in _soccerBallProjectiles.ToList())
            {
                Destroy(projectile.gameObject);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
                return;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
