/*
 * Fires rings of up to four projectiles around the player in timed waves, and keeps a record of
 * each target's last hit time that its explosions use to throttle repeat damage. The cooldown
 * advances only while _isRecharging is true. The spawning coroutine clears that flag for the whole
 * burst and sets it again at the end, so the next wait starts after the last wave. On expiry, the
 * double cast state picks HitTimer or RechargeTime for the next wait, and Attack starts the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RapidBubblePopperWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private RapidBubblePopperProjectile _rapidBubblePopperProjectile;
        
        [Header("Settings")]
        [SerializeField]
        private float _distanceFromPlayer; // Used for Adjusting the projectile radius to its player
        
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;

        /// <summary>
        /// Maps each damageable to the Time.time of its last accepted hit; entries are added on
        /// first contact and then overwritten, never removed.
        /// </summary>
        private readonly Dictionary<IDamageable, float> _affectedTargets = new Dictionary<IDamageable, float>();
        
        /// <summary>
        /// Turns the four spawn slots onto the diagonals: 45, 135, 225 and 315 degrees.
        /// </summary>
        private const float ANGLE_OFFSET = 45.0f;
        
        private bool _isRecharging;
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private void Start()
        {
            _isRecharging = true;
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;

            // Update the cooldown timer
            if (_isRecharging)
            {
                CooldownCountdown += Time.deltaTime;
            }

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

        /// <summary>
        /// Returns false and records the time on first contact. After that it returns true while
        /// the target is within HitTimerSecondary of its last accepted hit. With a window of 0.5, a
        /// target hit at 10.0 is skipped at 10.3 and accepted at 10.6, which resets its time.
        /// </summary>
        public bool CheckIfAlreadyAffected(IDamageable damageable)
        {
            if (!_affectedTargets.TryGetValue(damageable, out var lastHit))
            {
                _affectedTargets.Add(damageable, Time.time);
                return false;
            }

            // Check if it hits again for eligibility
            if (Time.time - lastHit <= _data.HitTimerSecondary)
            {
                return true;
            }

            _affectedTargets[damageable] = Time.time;
            
            return false;
        }

        private void Attack()
        {
            StartCoroutine(Co_CrawFishSpawn());
        }

        private IEnumerator Co_CrawFishSpawn()
        {
            // Pauses the cooldown for the whole burst.
            _isRecharging = false;
            
            // Stats are read once, so every wave in a burst uses the values from its start.
            var projectilesLeftToSpawnCount = ProjectileCount;
            var projectileSpeed = ProjectileSpeed;
            var hitTimer = HitTimer;
            
            // Check if it has the double cast bonus
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            while (projectilesLeftToSpawnCount > 0)
            {
                // The centre is read again for each wave, so later waves follow the player.
                var spawnPosition = CharacterController.Services.transform.position;
                // Example: 10 projectiles give waves of 4, 4 and 2, with a hitTimer wait between
                // waves and none after the last.
                var projectileSpawnAmount = Mathf.Clamp(projectilesLeftToSpawnCount, 0, 4);
                projectilesLeftToSpawnCount -= 4;
                
                // Spawn projectiles around the player
                for (var i = 0; i < projectileSpawnAmount; i++)
                {
                    // Slots are fixed 90° apart, so a partial wave of 2 uses only the 45° and 135°
                    // slots.
                    var angle = i * 360f / 4f + ANGLE_OFFSET;
                    var offset = _distanceFromPlayer * new Vector3(
                        Mathf.Cos(angle * Mathf.Deg2Rad), 
                        Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                    var projSpawnPos = spawnPosition + offset;
                
                    // Spawned at the centre and handed the ring point, the burst's speed and this
                    // weapon.
                    var projectile = Instantiate(_rapidBubblePopperProjectile, spawnPosition, Quaternion.identity);
                    projectile.Initialize(projSpawnPos, projectileSpeed, this);
                    projectile.Owner = this;
                }
                
                _onProjectileShot?.Invoke();
                
                if (projectilesLeftToSpawnCount > 0)
                {
                    yield return new WaitForSeconds(hitTimer);
                }
            }
            
            _isRecharging = true;
        }
    }
}
