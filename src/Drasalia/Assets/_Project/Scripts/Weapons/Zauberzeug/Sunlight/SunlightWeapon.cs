/*
 * Calls down sunlight strikes on distinct random enemies visible on screen whenever its cooldown
 * elapses. An attack counts only when TryAttack finds an enemy. With none on screen, the countdown
 * keeps growing past the maximum and TryAttack is retried every frame until an enemy appears.
 */
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SunlightWeapon : Weapon
    {

        [Header("Asset Dependencies")]
        [SerializeField] private SunlightProjectile _sunlightProjectilePrefab;

        [Header("Events")]
        [SerializeField, Tooltip("Called only once.")] private UnityEvent _onAttack;
        [SerializeField, Tooltip("Called for each projectile.")] private UnityEvent _onProjectileShot;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private bool _isAttacking = false;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }

            // When this returns false, nothing below changes the countdown, so the next frame
            // tries again.
            var attackHappened = TryAttack();

            if (attackHappened)
            {
                CooldownCountdown -= CooldownCountdownMax;

                if (_isDoubleCast)
                {
                    CooldownCountdownMax = HitTimer;
                    _doubleCastActive      = true;
                    _isDoubleCast            = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;
                    _doubleCastActive      = false;
                }
            }
            
            // Setting the countdown to zero after the subtraction discards any overshoot. The next
            // wait is then the full chosen maximum, even after a long stretch with no enemies.
            if (attackHappened)
            {
                CooldownCountdown = 0;
            }
        }

        [ContextMenu("Force Attack")]
        private bool TryAttack()
        {
            // The toggle runs before the enemy check, so a frame with no enemies still flips
            // _isDoubleCast, and repeated empty frames flip it back and forth.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            // Each chosen enemy is removed from the set, so one attack never targets the same
            // enemy twice. With 5 projectiles and 3 enemies on screen, only 3 strikes spawn.
            var enemiesInScreen = DamageableHelper.FindAllEnemiesInScreen().ToHashSet();

            if (enemiesInScreen.Count <= 0)
            {
                return false;
            }

            var projectileCount = ProjectileCount;

            for (var i = 0; i < projectileCount; i++)
            {
                if (enemiesInScreen.Count <= 0)
                {
                    break;
                }
                
                var randomEnemy = enemiesInScreen.Random();
                
                // Spawned at the prefab's default pose; Initialize then moves it onto the chosen
                // enemy.
                var projectile = Instantiate(_sunlightProjectilePrefab);
                
                projectile.Initialize(randomEnemy);
                projectile.Owner = this;
                
                enemiesInScreen.Remove(randomEnemy);
                
                _onProjectileShot.Invoke();
            }
            
            _onAttack.Invoke();

            return true;
        }
    }
}
