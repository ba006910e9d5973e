/*
 * Periodically fires homing projectiles at randomly chosen enemies within Radius, up to
 * ProjectileCount per volley. When no enemy is in range, it fires one unguided projectile along
 * transform.right instead. Update accumulates a cooldown only while gameplay is Playing and calls
 * Attack whenever the cooldown fills. When SuccessfullyLandedProjectileBonus reports success on a
 * regular volley, the next volley still waits a full RechargeTime but is followed by an extra one
 * only HitTimer later.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ABlackerDeathWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private ABlackerDeathProjectile _plagueRatProjectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;
        
        private SpriteRenderer _parentRenderer;
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private int _projectileCount;

        private void Awake()
        {
            // Taken from the character, so the fallback shot can carry the character's facing.
            _parentRenderer = CharacterController.Services.CharSpriteRenderer;
            CooldownCountdownMax = RechargeTime;
            _projectileCount = ProjectileCount;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Any overflow is kept when the cooldown fills. For example, max 2 with a countdown of
            // 2.1 leaves 0.1, so uneven frame times don't shift the firing rhythm.
            CooldownCountdown += Time.deltaTime;
            
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;
                // A volley that earned the bonus set _isDoubleCast. When the cooldown next fills,
                // this branch flags that volley as the double cast and shortens the following wait
                // to HitTimer; the volley after that restores RechargeTime.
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
            // Check for last successful projectile and trigger bonus
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            int count = 0;
            bool foundAny = false;
            // Only Enemy damageables are targeted, shuffled by sorting on Random.value. For
            // example, with 5 enemies in range and a count of 2, the two targets vary from volley
            // to volley.
            foreach(IDamageable damageable in DamageableHelper
                        .FindAllDamageablesInCircle(transform.position, Radius)
                        .OfType<Enemy>().OrderBy(_ => Random.value))
            {
                if (count >= _projectileCount) break;
                
                ABlackerDeathProjectile projectile = Instantiate(_plagueRatProjectilePrefab, transform.position, Quaternion.identity);
                projectile.Initialize(damageable);
                projectile.Owner = this;
                foundAny = true;

                count++;
                _onProjectileShot?.Invoke();
            }
            
            // With no enemy in range, a single projectile flies along transform.right for Radius,
            // carrying the character's flipX as its facing.
            if (!foundAny) 
            {
                ABlackerDeathProjectile projectile = Instantiate(_plagueRatProjectilePrefab, transform.position, Quaternion.identity);
                projectile.Initialize(transform.right, _parentRenderer.flipX);
                projectile.Owner = this;
                _onProjectileShot?.Invoke();
            }

            // Read again from ProjectileCount after every volley, so a changed count takes effect
            // on the next one.
            _projectileCount = ProjectileCount;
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
