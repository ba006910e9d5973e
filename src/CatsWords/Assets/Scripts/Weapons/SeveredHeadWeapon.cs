/*
 * Fires severed-head projectiles on a cooldown while the game is in the Playing state. Update adds
 * up time and calls Attack whenever the countdown reaches its current maximum. Attack spawns
 * ProjectileCount projectiles, aiming each at a random damageable within Radius or, when none is
 * found, spreading them evenly around a circle. A landed-projectile bonus makes the attack after
 * the next one come only HitTimer later.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SeveredHeadWeapon : Weapon
    {
        [HeaderAttribute("Asset Dependencies")]
        [SerializeField] private SeveredHeadProjectile _severedHeadProjectile;

        [Header("Events")]
        [SerializeField] private UnityEvent _onProjectileShot;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private int _projectileCount;
        private SpriteRenderer _parentRenderer;
        
        private void Awake()
        {
            // This is the character's sprite renderer, whose flipX later sets the facing of
            // untargeted projectiles.
            _parentRenderer = CharacterController.Services.CharSpriteRenderer;

            _projectileCount = ProjectileCount;
            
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
                // Subtracting instead of zeroing keeps the overshoot: with a maximum of 2 and a
                // countdown of 2.1, 0.1 carries into the next cycle.
                CooldownCountdown -= CooldownCountdownMax;

                // A pending double cast shortens the next interval to HitTimer and marks it active
                // so Attack cannot re-arm it. The interval after that goes back to RechargeTime.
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
            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }

            for (int i = 0; i < _projectileCount; i++)
            {
                // Each projectile picks its own random target, so several may aim at the same
                // damageable.
                IDamageable damageable = DamageableHelper.FindRandomDamageableInCircle(transform.position, Radius);

                SeveredHeadProjectile projectile
                    = Instantiate(_severedHeadProjectile,
                        transform.position, Quaternion.identity);

                projectile.Owner = this;

                if (damageable != null)
                {
                    projectile.Initialize(damageable);
                }
                else
                {
                    // For the fallback spread with 4 projectiles, i/4 gives 0°, 90°, 180° and 270°
                    // from transform.right.
                    float t = (float)i / _projectileCount;
                    Quaternion rotation = Quaternion.Euler(0, 0, 360 * t);
                    Vector2 dir = rotation * transform.right;
                    
                    projectile.Initialize(dir, _parentRenderer.flipX);
                }

                _onProjectileShot?.Invoke();
            }
            
            _projectileCount = ProjectileCount;
        }
    }
}
