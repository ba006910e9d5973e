/*
 * Fires projectiles from this object on a cooldown, but only while gameplay is in the Playing
 * state. Update advances the countdown and calls Attack once it reaches the current maximum.
 * Attack picks distinct enemies, spawns one projectile per enemy, and may flag a double cast,
 * which makes Update use HitTimer instead of RechargeTime for the next interval.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class SkullStrikeWeapon : Weapon
    {
        [HeaderAttribute("Asset Dependencies")]
        [SerializeField] private SkullStrikeProjectile _skullStrikeProjectilePrefab;
        
        [Header("Events")]
        [SerializeField] private UnityEvent _onProjectileShot;
        
        /// <summary>
        /// Set by a landed-projectile bonus in Attack and cleared by Update at the next expiry,
        /// when it switches the following interval to HitTimer.
        /// </summary>
        private bool _isDoubleCast;
        /// <summary>
        /// True while the shortened HitTimer interval runs, so attacks in that cycle cannot flag
        /// another double cast.
        /// </summary>
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (Managers.GameplayManager.Services.GameState != Managers.GameplayManager.GameplayState.Playing)
            {
                return;
            }
            
            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // The next interval is chosen before attacking, so a flag raised by this attack
                // only takes effect at the following expiry.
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
                    // The countdown is reset only when Attack succeeds, so with no enemy in range
                    // Attack is tried again every frame.
                    CooldownCountdown = 0;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack()
        {
            // With ProjectileCount 3 and a successful roll, up to 4 enemies are searched for; if
            // only 2 qualify, the loop stops early and 2 projectiles are fired.
            int projectileCount = ProjectileCount + (RollForExtraProjectile() ? 1 : 0);
            
            HashSet<Enemy> targetedEnemies = new HashSet<Enemy>();

            var position = transform.position;
            
            for (int i = 0; i < projectileCount; i++)
            {
                Vector2 right = transform.right;

                // Enemies already chosen are passed in to be excluded, so each projectile gets a
                // different target.
                Enemy enemy = DamageableHelper.FindFarthestEnemyInCircle(position, Radius, ArcDegrees, right, targetedEnemies);
    
                if (enemy == null)
                {
                    break;
                }

                targetedEnemies.Add(enemy);
            }

            if (targetedEnemies.Count == 0)
            {
                return false;
            }

            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }

            foreach (var enemy in targetedEnemies)
            {
                Vector2 right = transform.right;
                
                Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(right.y, right.x));
                var projectile 
                    = Instantiate(_skullStrikeProjectilePrefab, position, rotation);
                projectile.Initialize(enemy.CenterPosition, 0);
                projectile.Shoot();
                projectile.Owner = this;
                
                targetedEnemies.Add(enemy);
            }
            
            _onProjectileShot?.Invoke();

            return true;
        }

        private bool RollForExtraProjectile()
        {
            // With ExtraProjectileChance 0 the roll never succeeds.
            return UnityEngine.Random.value < ExtraProjectileChance;
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
