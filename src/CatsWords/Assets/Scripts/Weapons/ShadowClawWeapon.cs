/*
 * Performs a melee sweep on a cooldown while the game is Playing. Each Attack hits every
 * damageable found within Radius in an arc of ArcDegrees around transform.right, applying damage
 * through the PlayerWeapon on the same GameObject. A landed-projectile bonus arms a double cast,
 * making one interval HitTimer long instead of RechargeTime.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class ShadowClawWeapon : Weapon
    { 
        [Header("Events")]
        [SerializeField] private UnityEvent _onAttack;
        
        private PlayerWeapon _playerWeapon;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private void Awake()
        {
            // PlayerWeapon must sit on the same GameObject, since Attack applies every hit through
            // it.
            _playerWeapon = GetComponent<PlayerWeapon>();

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
                // Time left over past the maximum carries into the next cycle instead of being
                // dropped.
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
            if (SuccessfullyLandedProjectileBonus())
            {
                // Re-arming is blocked while a double cast runs, so a bonus cannot chain short
                // intervals back to back.
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }
            
            var damageables
                = DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius, ArcDegrees, transform.right);

            foreach (var damageable in damageables)
            {
                _playerWeapon.HitDamageable(damageable);
            }
            
            _onAttack?.Invoke();
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            
            // The gizmo draws both arc edges and the full reach circle. ArcDegrees 90 puts the
            // edges at -45° and +45° from transform.right.
            float halfFov = ArcDegrees / 2f;
            Vector3 top = transform.position;
            Vector3 dir = transform.right * Radius;
                
            Gizmos.DrawLine(top, top + Quaternion.Euler(0, 0, -halfFov) * dir);
            Gizmos.DrawLine(top, top + Quaternion.Euler(0, 0, halfFov) * dir);
                
            Gizmos.DrawWireSphere(top, Radius);
        }
    }
}
