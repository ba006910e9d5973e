/*
 * Launches Ruby Dashstorm projectiles on a cooldown that advances only while no dash is in
 * progress. Update advances CooldownCountdown. Attack sets IsAttacking, spawns ProjectileCount
 * projectiles and gives each either the next untargeted enemy in range or an evenly spread
 * fallback direction. Projectiles clear IsAttacking when they finish, call FindTargetEnemy to pick
 * bounce targets, and call RemoveProjectile on destroy, so the set holds the live projectiles
 * whose targets are taken. The same landed-projectile double cast as the other weapons shortens
 * one gap to HitTimer.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RubyDashstormWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private RubyDashstormProjectile _rubyDashstormProjectile;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;

        /// <summary>
        /// Public so that each projectile can raise it from its OnDestroy.
        /// </summary>
        public UnityEvent _onProjectileShotEnded;

        private readonly HashSet<RubyDashstormProjectile> _rubyDashstormProjectiles = new HashSet<RubyDashstormProjectile>();
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        /// <summary>
        /// The countdown remainder left after the last firing; Update pins the countdown to this
        /// value while a dash runs.
        /// </summary>
        private float _lastCountdownTime;
        #region Unity

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            IsAttacking = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            // While IsAttacking is set, the countdown is frozen at the remainder instead of
            // advancing: a firing at 2.1 with a maximum of 2 stores 0.1, and time resumes from 0.1
            // once the flag clears.
            if (IsAttacking)
            {
                CooldownCountdown = _lastCountdownTime;
            }
            else
            {
                CooldownCountdown += Time.deltaTime;
            }

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;
                _lastCountdownTime = CooldownCountdown;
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

        [ContextMenu("Force Attack")]
        // Add button in inspector
        private void Attack()
        {
            IsAttacking = true;
            if (SuccessfullyLandedProjectileBonus() && _doubleCastActive == false)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            var radius = Radius;

            int projectileCount = ProjectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                RubyDashstormProjectile rubyDashstormProjectile = Instantiate(_rubyDashstormProjectile, transform.position, Quaternion.identity);
                // Called before the projectile joins the set, so targets already claimed by
                // earlier projectiles in this volley are skipped.
                Enemy targetEnemy = FindTargetEnemy(rubyDashstormProjectile, radius);

                if (targetEnemy != null)
                {
                    rubyDashstormProjectile.Initialize(this, targetEnemy);
                }
                else
                {
                    // Fallback directions split the circle evenly: 3 projectiles aim at 0, 120 and
                    // 240 degrees from transform.right.
                    float angleOffsetProgress01 = (float)i / projectileCount;
                    Vector3 angle = transform.right;
                    Vector3 dir = Quaternion.Euler(0f, 0f, 360f * angleOffsetProgress01) * angle;
                    rubyDashstormProjectile.Initialize(this, dir);
                }
                rubyDashstormProjectile.Owner = this;
                _rubyDashstormProjectiles.Add(rubyDashstormProjectile);
            }
            _onProjectileShot?.Invoke();
        }
        /// <summary>
        /// Takes the helper's damageables within radius of the given projectile in the order
        /// returned and keeps only Enemy instances. It returns the first enemy that no tracked
        /// projectile has as TargetEnemy, or null when none qualifies. A bouncing projectile is
        /// itself in the set, so its current target is excluded too.
        /// </summary>
        public Enemy FindTargetEnemy(RubyDashstormProjectile soccerBallProjectile, float radius)
        {
            return DamageableHelper.FindAllDamageableInCircleSortedByHp(soccerBallProjectile.transform.position, radius)
                .OfType<Enemy>()
                .FirstOrDefault(d => _rubyDashstormProjectiles.All(p => p.TargetEnemy != d));
        }

        public void RemoveProjectile(RubyDashstormProjectile projectile)
        {
            _rubyDashstormProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Iterates a list copy; each destroyed projectile also removes itself from the set
            // through RemoveProjectile.
            foreach (RubyDashstormProjectile projectile in _rubyDashstormProjectiles.ToList())
            {
                Destroy(projectile.gameObject);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
        #endregion
    }
}
