/*
 * Calls down strikes on random on-screen enemies. When the cooldown fills, TryAttack spawns one
 * SolarStormProjectile on each of up to ProjectileCount distinct living enemies. A count of active
 * strikes goes up as each one spawns and down on its OnAttackOver event, so overlapping strikes
 * produce a single _onAttack and _onAttackOver pair.
 */
using System.Linq;
using CalveDex.Managers;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SolarStormWeapon : Weapon
    {
        [SerializeField, Header("Asset Dependencies")]
        private SolarStormProjectile _projectilePrefab;
        
        [SerializeField, Header("Events"), Tooltip("Called only once.")]
        private UnityEvent _onAttack;
        [SerializeField, Tooltip("Called only once.")]
        private UnityEvent _onAttackOver;
        [SerializeField, Tooltip("Called for each projectile.")]
        private UnityEvent _onProjectileShot;
        
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private int _activeProjectileCount;

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            CooldownCountdown += Time.deltaTime;

            // The cooldown is only used up when TryAttack succeeds; with no living enemy on screen
            // it stays full, and an attack is tried every frame.
            if (CooldownCountdown >= CooldownCountdownMax && TryAttack())
            {
                CooldownCountdown -= CooldownCountdownMax;
                // TryAttack runs before this branch, so a bonus it flags applies at once: the next
                // attack comes HitTimer later and can't flag another.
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
            }
        }

        [ContextMenu("Force Attack")]
        private bool TryAttack()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive) 
                _isDoubleCast = !_isDoubleCast;
            
            var enemies = DamageableHelper.FindAllEnemiesInScreen()
                .Where((enemy, i) => !enemy._isDead)
                .ToHashSet();
            if (enemies.Count <= 0)
                return false;
            
            var charges = ProjectileCount;
            for (var i = 0; i < charges; i++)
            {
                // Fewer living enemies than charges ends the volley early; removing each pick
                // keeps two strikes off the same enemy.
                if (enemies.Count <= 0)
                    break;
                var enemy = enemies.Random();
                
                var solarStormProjectile = Instantiate(_projectilePrefab);
                solarStormProjectile.Initialize(enemy);
                solarStormProjectile.Owner = this;
                enemies.Remove(enemy);
                solarStormProjectile.OnAttackOver += RemoveActive;
                _onProjectileShot.Invoke();
                AddActive();
            }

            return true;
        }

        private void AddActive()
        {
            // Example with 3 strikes: _onAttack on the first, _onProjectileShot three times, and
            // _onAttackOver when the third finishes.
            if (_activeProjectileCount == 0)
            {
                _onAttack.Invoke();
            }
            _activeProjectileCount++;
        }
        
        private void RemoveActive()
        {
            _activeProjectileCount--;
            if (_activeProjectileCount == 0)
            {
                _onAttackOver.Invoke();
            }
        }
    }
}
