/*
 * Spawns a praline projectile at the weapon's position each time the cooldown fills while the game
 * is playing, and raises _onAttack. A landed-projectile bonus toggles a pending double cast, which
 * makes the next wait HitTimer instead of RechargeTime for one cycle. The _doubleCastActive check
 * stops the bonus from chaining into back-to-back short cycles.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class PralineWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private PralineProjectile _pralineProjectilePrefab;

        [Header("Events")] 
        [SerializeField] 
        private UnityEvent _onAttack;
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

            // Update the cooldown timer
            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown < CooldownCountdownMax)
                return;
            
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

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            // Check if it has the double cast bonus
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                // Force Attack from the context menu also toggles this, so two qualifying attacks
                // between expiries cancel each other out.
                _isDoubleCast = !_isDoubleCast;
            }

            // Spawned unparented, so the projectile stays where it was cast as the weapon moves.
            var pralineProjectile = Instantiate(_pralineProjectilePrefab, transform.position, Quaternion.identity);
            pralineProjectile.Owner = this;
            
            _onAttack?.Invoke();
        }
    }
}
