/*
 * Launches volleys of MaceratedHurlProjectile on a cooldown while the game state is Playing. Time
 * is added to the countdown only between volleys. Once the countdown reaches its maximum, a
 * coroutine spawns ProjectileCount projectiles along the weapon's right vector, HitTimer seconds
 * apart. Projectiles are tracked in a set until they report their destruction after exploding, and
 * any still tracked are destroyed when the weapon is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class MaceratedHurlWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private MaceratedHurlProjectile _maceratedHurlProjectile;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttack;

        /// <summary>
        /// A set, so each projectile's destroy callback removes it by reference, and no projectile
        /// can be added twice.
        /// </summary>
        private readonly HashSet<MaceratedHurlProjectile> _activeProjectiles = new();

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private bool _isAttacking;
        private int _projectileCount;
        
        private void Awake()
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

            // The countdown holds still during a volley, so the recharge time is measured from the
            // end of spawning.
            if (_isAttacking)
            {
                return;
            }
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // The overshoot carries into the next cycle: a maximum of 1.5 s and a countdown of
                // 1.52 s leave 0.02 s.
                CooldownCountdown -= CooldownCountdownMax;
                
                // When a double cast is pending, the following interval is HitTimer for one cycle,
                // then reverts to RechargeTime.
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

        private void Attack()
        {
            StartCoroutine(SpawnAndShootProjectileCoroutine());
        }

        private IEnumerator SpawnAndShootProjectileCoroutine()
        {
            _isAttacking = true;
            for (int i = 0; i < _projectileCount; i++)
            {
                // No delay before the first projectile: 2 projectiles with HitTimer 0.3 leave at 0
                // s and 0.3 s.
                if (i > 0)
                {
                    yield return new WaitForSeconds(HitTimer);
                }
                
                // Spawn projectile
                var position = transform.position;
                // The facing is sampled for each projectile, so a volley follows the weapon if it
                // rotates between throws.
                var direction = (Vector2)transform.right;
                var rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
                var maceratedHurlProjectile = Instantiate(_maceratedHurlProjectile, position, rotation);
                // Must run before Shoot, whose coroutine reads the direction immediately.
                maceratedHurlProjectile.Initialize(this, direction);
                maceratedHurlProjectile.Owner = this;
                maceratedHurlProjectile.Shoot();
                
                _activeProjectiles.Add(maceratedHurlProjectile);
                _onAttack?.Invoke();
            }
            
            // Picks up any change to ProjectileCount for the next volley.
            _projectileCount = ProjectileCount;
            _isAttacking = false;
        }

        public void OnProjectileDestroyed(MaceratedHurlProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Iterates a copy of the set; each destroyed projectile removes itself later through
            // OnProjectileDestroyed.
            foreach (var limbSpearsProjectile in _activeProjectiles.ToList())
            {
                Destroy(limbSpearsProjectile.gameObject);
            }
        }
    }
}
