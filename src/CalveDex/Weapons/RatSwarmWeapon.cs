/*
 * Fires rat swarm projectiles from the weapon's position on each cooldown expiry while playing,
 * spread over four directions relative to the weapon's right vector. Every live projectile is
 * tracked in a set that each projectile's destroy callback trims. Any that remain are destroyed
 * along with the weapon. A landed-projectile bonus toggles a pending double cast that shortens the
 * next wait to HitTimer for one cycle.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RatSwarmWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private RatSwarmProjectile _ratSwarmProjectilePrefab;
        
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;
        
        /// <summary>
        /// Opposite directions come first: one shot goes right, two go right and left, four add up
        /// and down, and a fifth wraps back to 0°.
        /// </summary>
        private static readonly float[] SHOOT_ANGLE_OFFSETS = {0f, 180f, 90f, 270f};
        private readonly HashSet<RatSwarmProjectile> _activeProjectiles = new HashSet<RatSwarmProjectile>();
        private float _projectileCount;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private void Start()
        {
            _projectileCount = ProjectileCount;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;

            // Update the cooldown timer
            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtract the current cooldown timer with attack cooldown duration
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

        private void Attack()
        {
            // Check if it has the double cast bonus
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            // Cached in Start and refreshed after each volley, so stat changes apply on the next
            // volley; the float comparison makes a fractional count round up.
            for (var i = 0; i < _projectileCount; i++)
            {
                var spawnedObject = 
                    Instantiate(_ratSwarmProjectilePrefab, transform.position, Quaternion.identity);

                // Rotating transform.right gives a unit-length direction, which Initialize stores
                // and Start multiplies by ProjectileSpeed.
                var spawnPosition = Quaternion.Euler(0f, 0f, SHOOT_ANGLE_OFFSETS[i % SHOOT_ANGLE_OFFSETS.Length]) * transform.right;
                spawnedObject.Initialize(spawnPosition, OnProjectileDestroyed);
                spawnedObject.Owner = this;
                             
                _activeProjectiles.Add(spawnedObject);
            }

            _projectileCount = ProjectileCount;
            
            _onProjectileShot?.Invoke();
        }

        private void OnProjectileDestroyed(RatSwarmProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        private void OnDestroy()
        {
            // Destroy is deferred to the end of the frame, so the OnDestroy callbacks that remove
            // entries from this set run after the loop rather than during it.
            foreach (var projectile in _activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }
        }
    }
}
